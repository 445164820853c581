/*
 * A user control that loads its XAML and logs to the console on each layout pass. Its button and
 * loaded handlers change no state.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// MotionView.xaml 交互逻辑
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
        /// LayoutUpdated fires after every layout pass anywhere in the tree, so this line can print
        /// many times while the window resizes or redraws.
        /// </summary>
        private void MotionView_OnLayoutUpdated(object sender, EventArgs e)
        {
            Console.WriteLine("MotionView_OnLayoutUpdated");
        }
    }
}
