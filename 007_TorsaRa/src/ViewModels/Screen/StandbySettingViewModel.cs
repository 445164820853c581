/*
 * Backs a standby-time picker that offers six fixed sleep durations and mirrors the gamepad's
 * cached screen sleepTime as a string. The constructor loads the current value from the cached
 * screen info without sending anything. After that, each new value assigned to StandbyTimeValue is
 * parsed and sent to the pad through the screen-info service.
 */
using System;
using System.Collections.ObjectModel;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;

namespace TorsaRa.ViewModels.Screen
{
    internal class StandbySettingViewModel : ScreenIndexViewModel
    {
        private ObservableCollection<StandbyTimeModel> _standbyTimeList;
        private string standbyTimeValue;

        public StandbySettingViewModel(IContainerProvider containerProvider,
            IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            InitData();
            InitCurrentUIData();
        }

        public void InitCurrentUIData()
        {
            // The list is built only once; later calls reuse it and only refresh the current
            // value.
            if (_standbyTimeList == null)
            {
                // Times counts minutes, as the labels show: 60 is shown as 1 hour and 180 as 3
                // hours. 0 is the permanent option.
                _standbyTimeList = new ObservableCollection<StandbyTimeModel>()
                {
                    new StandbyTimeModel(){Times = 1 ,StandbyTimes = 1 + StrResources.Minutinus},
                    new StandbyTimeModel(){Times = 5 ,StandbyTimes = 5 + StrResources.Minutinus},
                    new StandbyTimeModel(){Times = 15 ,StandbyTimes = 15 + StrResources.Minutinus},
                    new StandbyTimeModel(){Times = 60 ,StandbyTimes = 1 + StrResources.Hours},
                    new StandbyTimeModel(){Times = 180 ,StandbyTimes = 3 + StrResources.Hours},
                    new StandbyTimeModel(){Times = 0 ,StandbyTimes = StrResources.permanent},
                };
            }
            

            if (GamePadScreenInfoService.GetScreenInfo() != null)
            {
                // This writes the field rather than the property, so loading the device's current
                // value does not send it straight back to the pad; the event below still updates
                // the view.
                standbyTimeValue=GamePadScreenInfoService.GetScreenInfo().sleepTime.ToString();
                RaisePropertyChanged(nameof(StandbyTimeValue));
            }
        }
        public string StandbyTimeValue
        {
            get { return standbyTimeValue; }
            set
            {
                // The ordinal comparison stops a repeated selection from resending the same sleep
                // time.
                if (string.Equals(standbyTimeValue, value, StringComparison.Ordinal))
                {
                    return;
                }
                standbyTimeValue = value;

                // Values that are null or not integers make int.Parse throw, but the field has
                // already been set by then. The pad's other screen settings are sent as cached.
                byte  value1 = (byte)int.Parse(value );
                // When nothing is cached, a new screen info is sent with only its sleep time set.
                FDGDeviceScreenInfo screenInfo = GamePadScreenInfoService.GetScreenInfo() ?? new FDGDeviceScreenInfo();
                screenInfo.sleepTime = value1;
                GamePadScreenInfoService.ApplyScreenSettingSendEventMsg(screenInfo);

                RaisePropertyChanged(nameof(StandbyTimeValue));
            }
        }
        public ObservableCollection<StandbyTimeModel> StandbyTimeList
        {
            get { return _standbyTimeList; }
            set
            {
                // ObservableCollection uses reference equality, so only reassigning the same
                // instance is skipped.
                if (Equals(_standbyTimeList, value))
                {
                    return;
                }
                _standbyTimeList = value;
                RaisePropertyChanged(nameof(StandbyTimeList));
            }
        }
    }
}
