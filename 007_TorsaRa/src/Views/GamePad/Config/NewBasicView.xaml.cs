/*
 * Code-behind for the basic settings view; it only builds the element tree from its XAML. No data
 * context is set here, so bindings use one from the markup or the parent element.
 */
using ICSharpCode.SharpZipLib.Tar;
using LibCommon.Model;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Enums;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// NewBasicView.xaml 的交互逻辑
    /// </summary>
    public partial class NewBasicView : UserControl
    {
        public NewBasicView()
        {
            InitializeComponent();
        }
    }
}
