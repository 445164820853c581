/*
 * Hosts the dialog for editing one key mapping. The constructor stores the mapping in a static
 * field, sets up a Prism region showing the edit, burst, macro and menu views, and wires the close
 * button. On load, the window tells the view model that matches the mapping type to start taking
 * device data. Closing, by the button or by the static CloseWindow, stops the native data listener
 * and calls KMHook.RemoveHook.
 */
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Lib;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Enums;
using LibCommon.Model;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LibCommon.Model.GamepadConfigBean;

namespace TorsaRa.Views.GamePad.Config
{
    public partial class KeyDetailView : Window
    {
        /// <summary>
        /// Shared by all instances. While it is non-null, a window owns the detail region, so a
        /// second window built before the first closes skips the region setup.
        /// </summary>
        public static IRegionManager regionManagers;

        /// <summary>
        /// Static, and overwritten by each new window; WindowsLoaded reads it to pick which view
        /// model to start.
        /// </summary>
        public static KeyMappingBean keyMappingBean;
      
        /// <summary>
        /// The most recently constructed window; CloseWindow acts on it, so it must be set before
        /// that call.
        /// </summary>
        public static KeyDetailView instance;
        public KeyDetailView(KeyMappingBean keyMap)
        {
            // Stored before InitializeComponent so the mapping is already in place when any load
            // handler runs.
            keyMappingBean = keyMap;
            InitializeComponent();
            if (regionManagers == null)
            {
                // Creates a scoped manager, attaches it to this window, makes mKeyDetailContent
                // the named region and registers the four detail views into it.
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
            // Hides the window before closing it, then stops listening and clears device data from
            // the edit, burst and macro view models.
            this.btnClose.Click += async (s, e) =>
            { this.Hide();this.Close(); GamepadNativeDataService.StopListen();
                KeyEditViewModel.getInstance().RemoveIDeviceOperateData();
                KeyBurstViewModel.GetInstance().RemoveIDeviceOperateData(0);
                KeyMacroViewModel.getInstance().RemoveIDeviceOperateData();
                KMHook.RemoveHook();
            };
           
            this.PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // WPF reports Alt and F10 presses as Key.System; marking them handled keeps them from
            // reaching the window's further key handling.
            if (e.Key == Key.System)
            {
                e.Handled = true;
            }
        }
        public static void CloseWindow()
        {
            GamepadNativeDataService.StopListen();
            KMHook.RemoveHook();
            // Dispatcher.Invoke runs the hide and close on the UI thread, so this method can be
            // called from a background thread.
            Application.Current.Dispatcher.Invoke(new Action(() => {instance.Hide(); instance.Close(); } ));
    
        }
        private void WindowsLoaded(object sender, RoutedEventArgs e)
        {
            // Key, KeyBurst and LockKey all start KeyEditViewModel, and Macro starts
            // KeyMacroViewModel; KeyCombination, Forbid or any other type starts nothing.
            if (KeyDetailView.keyMappingBean.MapType == KeyMapType.Key)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();
            }
            else if (KeyDetailView.keyMappingBean.MapType == KeyMapType.KeyBurst)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();

            }
            else if (KeyDetailView.keyMappingBean.MapType == KeyMapType.LockKey)
            {
                KeyEditViewModel.getInstance().SetIDeviceOperateData();

            }
            else if (KeyDetailView.keyMappingBean.MapType == KeyMapType.KeyCombination)
            {
            }
            else if (KeyDetailView.keyMappingBean.MapType == KeyMapType.Macro)
            {

                KeyMacroViewModel.getInstance().SetIDeviceOperateData();

            }
            else if (KeyDetailView.keyMappingBean.MapType == KeyMapType.Forbid)
            { 
            }
        }
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event reaches the window before its child elements, so a left press
            // anywhere on the window starts a drag.
            this.DragMove();
        }
    }
}
