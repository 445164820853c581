/*
 * Hosts a detail dialog for one KeyMappingBean and turns device data handling on and off around
 * it. The constructor stores the mapping and the window in static fields. When no region manager
 * exists yet, it also creates one and registers four views into the detail region. On load,
 * WindowsLoaded reads the stored mapping's MapType to choose which view model starts handling
 * device data. Closing through btnClose or the static CloseWindow stops the native listener and
 * removes the hook; btnClose also detaches the view models.
 */
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using LibCommon.Model.GamepadConfigBean;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TorsaRa.Views.GamePad.SwitchConfig
{
    /// <summary>
    /// KeyDetailView.xaml 交互逻辑
    /// </summary>
    public partial class KeyDetailView : Window
    {
        /// <summary>
        /// Static, so every KeyDetailView shares one region manager, one current mapping and one
        /// current instance; each new window replaces keyMappingBean and instance.
        /// </summary>
        static public IRegionManager regionManagers;
        static public KeyMappingBean keyMappingBean;
        static public KeyDetailView instance;
        public KeyDetailView(KeyMappingBean keyMap)
        {
            // WindowsLoaded reads this shared static value, not a per-window copy.
            keyMappingBean = keyMap;
            InitializeComponent();
            // Only a window built while regionManagers is null sets up the region. A second window
            // opened before the first one closes gets no region manager of its own.
            if (regionManagers == null)
            {
                regionManagers = new RegionManager().CreateRegionManager();
                RegionManager.SetRegionManager(this, regionManagers);
                RegionManager.SetRegionName(mKeyDetailContent, PrismManager.ConfigKeyDetailRegionName);
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigKeyDetailRegionName, typeof(KeyEditView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigKeyDetailRegionName, typeof(KeyBurstView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigKeyDetailRegionName, typeof(KeyMacroView));
                regionManagers.RegisterViewWithRegion(PrismManager.ConfigKeyDetailRegionName, typeof(KeyMenuView));
                // Cleared on close, so the next window hosts the detail region again.
                Closed += (s, e) => regionManagers = null;
            }
            instance = this;
            btnClose.Click += async (s, e) =>
            {
                // After the window closes, the native listener stops, the edit, burst and macro
                // view models drop their device data handling, and the hook is removed.
                this.Hide();
                this.Close();
                GamepadNativeDataService.StopListen();
                KeyEditViewModel.getInstance().RemoveIDeviceOperateData();
                KeyBurstViewModel.GetInstance().RemoveIDeviceOperateData(0);
                KeyMacroViewModel.getInstance().RemoveIDeviceOperateData();
                KMHook.RemoveHook();
            };
            this.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);
        }

        /// <summary>
        /// Handling Tab in the preview phase stops keyboard focus from moving between controls in
        /// this window.
        /// </summary>
        void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes whichever window was constructed last. If none was ever built, instance is null
        /// and the Invoke lambda throws NullReferenceException. The listener and hook are removed
        /// before the UI thread closes the window, and unlike btnClose it leaves the view models
        /// attached.
        /// </summary>
        static public void CloseWindow()
        {
            GamepadNativeDataService.StopListen();
            KMHook.RemoveHook();
            Application.Current.Dispatcher.Invoke(() =>
            {
                instance.Hide();
                instance.Close();
            });
        }
        private void WindowsLoaded(object sender, RoutedEventArgs e)
        {
            // Key, Turbo and mouse mappings start the edit view model and marxcode starts the
            // macro view model. Multimedia, GameAcceleratedKey and any other type start none.
            if (keyMappingBean.MapType == KeyMapType.Key)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();
            }
            else if (keyMappingBean.MapType == KeyMapType.Turbo)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();
            }
            else if (keyMappingBean.MapType == KeyMapType.mouse)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();
            }
            else if (keyMappingBean.MapType == KeyMapType.multimedia)
            {
                return;
            }
            else if (keyMappingBean.MapType == KeyMapType.marxcode)
            {
                KeyMacroViewModel.getInstance().SetIDeviceOperateData();

            }
            else if (keyMappingBean.MapType == KeyMapType.GameAcceleratedKey)
            {

            }
        }

        /// <summary>
        /// Pressing the left button anywhere in the window starts a drag of the whole window.
        /// </summary>
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
