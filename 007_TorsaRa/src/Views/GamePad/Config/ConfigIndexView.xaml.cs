/*
 * Hosts the gamepad configuration window, which shows Prism pages in one named content region. The
 * first window created builds a static region manager, attaches it to itself, names
 * mConfigViewContent as the region and registers six page types; later windows skip that setup
 * until the creating window closes and resets the field. Loading calls Configure on an
 * IConfigureService data context, the title bar drags the window, and the close button also stops
 * the gamepad data listener.
 */
using Prism.Ioc;
using Prism.Regions;
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Views.GamePad.SwitchConfig;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TorsaRa.Views.GamePad.Config
{
    /// <summary>
    /// ConfigIndexView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigIndexView : Window
    {
        /// <summary>
        /// Static, so every window shares one region setup until the window that made it closes.
        /// </summary>
        public static IRegionManager regionManagers;
        private IContainerProvider containerProvider;
        public ConfigIndexView()
        {
            InitializeComponent();
            // Only a window that finds the field null attaches the region manager and names the
            // region; a second window opened while the first is still open skips this block and
            // gets no region of its own.
            if (regionManagers == null)
            {
                regionManagers = new RegionManager().CreateRegionManager();
                RegionManager.SetRegionManager(this, regionManagers);
                RegionManager.SetRegionName(mConfigViewContent, PrismManager.ConfigManagerRegionName);
                // Prism view discovery creates each registered type and adds it to the region once
                // the region exists, so the region holds all six pages.
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(KeyView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(JoystickView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(MotionView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(TriggerView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(BasicView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigManagerRegionName, typeof(TriggerTestF3View));
                // Cleared on close, however the window is closed, so the next one registers the
                // pages again.
                Closed += (s, e) => regionManagers = null;
            }

            // Makes Prism create the regions for the names set above now, rather than on its next
            // update pass.
            RegionManager.UpdateRegions();
            btnMin.Click += (s, e) =>
            {
                this.WindowState = WindowState.Minimized;
            };
            btnClose.Click += async (s, e) =>
            {
                // Hiding takes the window off screen before Close runs; if this window created the
                // region manager, Close then fires the Closed handler that resets it.
                this.Hide();
                this.Close();
                // Runs after the window has closed, so incoming gamepad data stops once no
                // configuration window is left from this click.
                GamepadNativeDataService.StopListen();//停止数据监听
            };
            TitleBox.MouseMove += (s, e) =>
            {
                // DragMove needs the left button to be held, so this check stops it from being
                // called during plain hover moves.
                if (e.LeftButton == MouseButtonState.Pressed)
                    this.DragMove();
            };
        }

        /// <summary>
        /// Runs on Loaded: a data context that implements IConfigureService gets one Configure
        /// call, so its settings load once the window is up; any other data context is left alone.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            //检测页面是否有配置需要载入
            if (this.DataContext is IConfigureService)
            {
                var service = this.DataContext as IConfigureService;
                if (service != null)
                    service.Configure();
            }
        }

        private void OnInitialized(object sender, System.EventArgs e)
        {
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Goes through the static field, so it needs the region manager to be set; the target
            // is named by the page's type name.
            regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate("TriggerTestF3View");
        }
    }
}
