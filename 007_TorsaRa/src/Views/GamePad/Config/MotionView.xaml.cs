/*
 * Code-behind for the motion settings view; it builds the element tree from its XAML and provides
 * handlers for plus and minus clicks, loading and layout updates.
 */
using TorsaRa.ViewModels.GamePad.Config;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// MotionView.xaml 的交互逻辑
    /// </summary>
    public partial class MotionView : UserControl
    {
        public MotionView()
        {
            InitializeComponent();
        
        }
        private void BtnMinus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void BtnPlus_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UCloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// LayoutUpdated fires after layout passes anywhere in the tree, so this can write a
        /// console line many times.
        /// </summary>
        private void MotionView_OnLayoutUpdated(object sender, EventArgs e)
        {
            Console.WriteLine("MotionView_OnLayoutUpdated");
           

        }
    }
}
