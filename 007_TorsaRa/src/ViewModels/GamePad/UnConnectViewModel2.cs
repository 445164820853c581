/*
 * Backs a second unconnected page that mirrors the first, except that it always opens with the
 * base station option checked and sends base station clicks to a different connect view. Its
 * static ConnectDeviceType and ForceOut belong to this class and are separate from the first
 * page's fields. ConfirmNavigationRequest lets the user leave once the shared device dictionary
 * has an entry or ForceOut is set, and always allows the detail page. OnNavigatedFrom can still
 * reselect gamepad when its parameter is not "bs".
 */
using TorsaRa.Common;
using TorsaRa.Common.Event;
using TorsaRa.ViewModels.bs1;

using LibCommon;
using LibCommon.Utils;

using Prism.Commands;
using Prism.Common;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;

using System;
using System.Collections.Generic;

using DataManager = TorsaRa.Common.DataManager;
using Extensions = TorsaRa.Common.Extensions;

namespace TorsaRa.ViewModels.GamePad
{
    public class UnConnectViewModel2 : BindableBase, IConfirmNavigationRequest, INavigationAware
    {
        /// <summary>
        /// This static belongs to this class, so it is separate from UnConnectViewModel's field of
        /// the same name. "bs" maps to option "2" and anything else to "0".
        /// </summary>
        public static string ConnectDeviceType;
        /// <summary>
        /// When true, navigation away is allowed without a connected device.
        /// </summary>
        public static bool ForceOut { get; set; }

        private readonly IContainerProvider containerProvider;
        private readonly IRegionManager regionManager;

        public bool KeepAlive => false;

        public UnConnectViewModel2(IContainerProvider containerProvider, IRegionManager regionManager)
        {
            this.containerProvider = containerProvider;
            this.regionManager = regionManager;
            // True only for the exact language string "ru".
            IsShowRusBox = App.lang == "ru";

            // 初始化 默认值
            if (ConnectDeviceType == "bs")
            {
                ExecuteDeviceTypeCommand("2");
            }
            else
            {
                ExecuteDeviceTypeCommand("0");
            }

            // Overrides the choice made above, so this page always opens with base station alone
            // checked.
            GamepadTypeChecked = false;
            BsTypeChecked = true;
        }

        private bool _IsShowRusBox;
        public bool IsShowRusBox
        {
            get { return _IsShowRusBox; }
            set { if (_IsShowRusBox == value)return;_IsShowRusBox = value; RaisePropertyChanged(); }
        }
        #region IConfirmNavigationRequest
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            bool isContinue = true;
            // A null or empty device dictionary counts as disconnected; one entry is enough to
            // count as connected.
            var isConnected = (DataManager.UniqueData.FDGDeviceDic != null && DataManager.UniqueData.FDGDeviceDic.Count > 0);

            // 已连接或强制退出时 放行
            if (isConnected || ForceOut)
            {
                // Regions are removed only in the connected or forced branch, never for the
                // detail-page exception below.
                regionManager.Regions.Remove(Extensions.PrismManager.UnConnectView);
                regionManager.Regions.Remove(Extensions.PrismManager.UnConDetailView);
                isContinue = true;
            }
            else
            {
                isContinue = false;
            }

            // 目标界面是详情页时放行
            if (navigationContext.Uri.ToString() == Extensions.PrismManager.UnConDetailView)
            {
                // Only the detail page passes here, so navigating to the first unconnected page is
                // blocked while disconnected.
                isContinue = true;
            }

            // Passing false cancels the navigation and the user stays on this page.
            continuationCallback.Invoke(isContinue);
        }
        // 用该函数判断，如果是不同对象则返回false，并跳转到当前的页面
        // 这里由于单选按钮，重新实例化代码不建议写在构造函数⾥，会导致每点击一次按钮都会触发一次构造函数
        // model不可重建 ， 应该写在四个钩子函数里
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false gives a new instance per navigation, so the constructor's base
            // station default applies each time this page opens.
            return false;
        }



        /// <summary>
        /// Stores any ConnectDeviceType parameter and reselects on the UI thread. Unlike the
        /// constructor, this honours the value, so a value other than "bs" checks gamepad.
        /// Exceptions inside are caught and ignored.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            try
            {
                NavigationParameters parameters = navigationContext.Parameters;
                if (parameters.ContainsKey("ConnectDeviceType"))
                {
                    // string类型强制转换
                    ConnectDeviceType = parameters["ConnectDeviceType"].ToString();

                    // 需传递到GUI线程同步
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 初始化 默认值
                        if (ConnectDeviceType == "bs")
                        {
                            ExecuteDeviceTypeCommand("2");
                        }
                        else
                        {
                            ExecuteDeviceTypeCommand("0");
                        }
                    });
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Clears the cached configuration data of both index view models, skipping any that has no
        /// instance.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // 清空切换配置的Cache数据
            LocalIndexViewModel.GetInstance()?.ClearData();
            GamePadIndexViewModel.GetInstance()?.ClearData();
        }
        #endregion

        #region 产品说明
        private DelegateCommand<string> _GoDetailCommand;
        public DelegateCommand<string> GoDetailCommand
        {
            get => _GoDetailCommand ?? (_GoDetailCommand = new DelegateCommand<string>(ExecuteGoDetailCommand));
        }
        void ExecuteGoDetailCommand(string param)
        {
            // Publishes the parameter on GamePadUnConDetailEvent through the shared aggregator.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadUnConDetailEvent>().Publish(param);

        }
        #endregion

        #region 安装修复程序
        private DelegateCommand _UnableConnectCmd;
        public DelegateCommand UnableConnectCmd
        {
            get => _UnableConnectCmd ?? (_UnableConnectCmd = new DelegateCommand(ExecuteUnableConnectCmd));
        }
        private void ExecuteUnableConnectCmd()
        {
            // Opens the driver help page in the default browser.
            LibCommon.Utils.Link.OpenInBrowser("https://docs.example/usb-driver-help");
        }
        #endregion

        #region bs跳转
        private DelegateCommand<string> _GoBS1Command;
        public DelegateCommand<string> GoBS1Command
        {
            get => _GoBS1Command ?? (_GoBS1Command = new DelegateCommand<string>(ExecuteGoBS1Command));
        }
        /// <summary>
        /// Sets the shared product name first, then navigates through NavigateToBSConnectView
        /// instead of the BS1 connect route used by the first page.
        /// </summary>
        private void ExecuteGoBS1Command(string param)
        {
            BS1ConnectViewModel.ProductName = param;

            MainWindowViewModel.GetInstance().NavigateToBSConnectView();
        }
        #endregion

        private DelegateCommand<string> _DeviceTypeCommand;
        public DelegateCommand<string> DeviceTypeCommand
        {
            get => _DeviceTypeCommand ?? (_DeviceTypeCommand = new DelegateCommand<string>(ExecuteDeviceTypeCommand));
        }
        // 底部设备点击
        private void ExecuteDeviceTypeCommand(string param)
        {
            // At most one flag stays checked; values other than "0" and "2" leave both cleared.
            GamepadTypeChecked = false;
            BsTypeChecked = false;
            if (param == "0")
            {
                GamepadTypeChecked = true;
            }
            else if (param == "2")
            {
                BsTypeChecked = true;
            }
        }

        private bool _GamepadTypeChecked;
        public bool GamepadTypeChecked
        {
            get => _GamepadTypeChecked;
            // Raises PropertyChanged only on a real change; the same applies to BsTypeChecked.
            set => SetProperty(ref _GamepadTypeChecked, value);
        }

        private bool _BsTypeChecked;
        public bool BsTypeChecked
        {
            get => _BsTypeChecked;
            set => SetProperty(ref _BsTypeChecked, value);
        }
    }
}
