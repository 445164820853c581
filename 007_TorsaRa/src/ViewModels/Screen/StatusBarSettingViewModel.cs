/*
 * Mirrors the gamepad's status-bar on/off flag and lets the view switch it. The constructor reads
 * the flag from the cached screen info. When nothing is cached yet, it checks once more on a
 * background task after one second. The command sends the new flag to the pad but does not change
 * CurrentStatusBar itself. The last constructed instance is kept in a static field for
 * GetInstance.
 */
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Threading.Tasks;

namespace TorsaRa.ViewModels.Screen
{
    public class StatusBarSettingViewModel : ScreenIndexViewModel
    {
        /// <summary>
        /// Each new instance overwrites this field; it is null until one is constructed.
        /// </summary>
        public static StatusBarSettingViewModel instance;

        public StatusBarSettingViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            instance = this;
            InitData();
            if (GamePadScreenInfoService.GetScreenInfo() != null)
            {
                CurrentStatusBar = GamePadScreenInfoService.GetScreenInfo().statusbarStatus.ToString();
            }
            else
            {
                // There is only one retry: if the info is still missing after the delay,
                // CurrentStatusBar stays null. If it is found, the setter runs on a thread-pool
                // thread.
                Task.Run(async () =>
                         {
                             GamePadScreenInfoService.GetScreenInfo();
                             await Task.Delay(1000);
                             if (GamePadScreenInfoService.GetScreenInfo() != null)
                             {
                                 CurrentStatusBar = GamePadScreenInfoService.GetScreenInfo().statusbarStatus
                                 .ToString();
                             }
                         });
            }
        }

        private DelegateCommand<string> _ChangStausBarCmd;

        public DelegateCommand<string> ChangStausBarCmd => _ChangStausBarCmd ?? (_ChangStausBarCmd = new DelegateCommand<string>(ExecuteChangStausBarCmd));

        void ExecuteChangStausBarCmd(string str)
        {
            int Value = 0;
            // Any string other than "1", including null, sends 0.
            if (str == "1") {
                Value = 1;
            }
            else if (str == "0") {
                Value = 0;
            }
            // A fresh screen info is sent, so every field other than statusbarStatus carries
            // whatever a new FDGDeviceScreenInfo holds.
            FDGDeviceScreenInfo screenInfo = new FDGDeviceScreenInfo();
            screenInfo.statusbarStatus = Value;
            GamePadScreenInfoService.ApplyScreenSettingSendEventMsg(screenInfo);
        }

        public static StatusBarSettingViewModel GetInstance()
        {
            return instance;
        }

        string currentStatusBar;

        public string CurrentStatusBar
        {
            get => currentStatusBar;
            set
            {
                if (string.Equals(currentStatusBar, value, StringComparison.Ordinal))
                {
                    return;
                }
                currentStatusBar = value;
                // A non-integer value throws here after the field is set and before the change
                // event is raised.
                byte value1 = (byte)int.Parse(value);
                RaisePropertyChanged(nameof(CurrentStatusBar));
            }
        }
    }
}
