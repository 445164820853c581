/*
 * Window code-behind that loads its XAML layout and closes the window when btnClose is clicked;
 * other behaviour comes from XAML.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Services;
using TorsaRa.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// CreateConfigHome.xaml 的交互逻辑
    /// </summary>
    public partial class CreateConfigHome : Window
    {
        public CreateConfigHome()
        {
            InitializeComponent();

            btnClose.Click += (s, e) =>
            {
                this.Close();
            };
        }
    }
}
