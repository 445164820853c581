/*
 * Code-behind for a window that only loads its XAML layout and adds no behavior.
 */
using System.Windows;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// Questionaire.xaml 的交互逻辑
    /// </summary>
    public partial class Questionaire : Window
    {
        public Questionaire()
        {
            InitializeComponent();
        }
    }
}
