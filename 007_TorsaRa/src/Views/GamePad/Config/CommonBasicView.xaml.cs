/*
 * Code-behind for a configuration user control whose constructor only loads its XAML-defined
 * layout; it keeps no state and handles no events in code.
 */
using TorsaRa.Common;
using TorsaRa.Common.Services.Protocol;
using System.Windows;
using System.Windows.Controls;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// CommonBasicView.xaml 的交互逻辑
    /// </summary>
    public partial class CommonBasicView : UserControl
    {
        public CommonBasicView()
        {
            InitializeComponent();
        }



    }
}
