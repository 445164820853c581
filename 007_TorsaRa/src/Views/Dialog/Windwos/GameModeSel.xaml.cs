/*
 * Window code-behind that only loads its XAML layout; any behaviour comes from the XAML and its
 * bindings.
 */
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// GameModeSel.xaml 的交互逻辑
    /// </summary>
    public partial class GameModeSel : Window
    {
        public GameModeSel()
        {
            InitializeComponent();
        }
    }
}
