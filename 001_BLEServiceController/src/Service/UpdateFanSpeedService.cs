/*
 * Drives the smart fan-speed cycle on each Run call. It first checks whether the device left smart
 * mode on its own, and stops smart mode when integer or forced mode applies. Otherwise it prepares
 * the device, marks the output Smart, and turns the last recorded CPU and GPU temperatures into a
 * speed through the mode service's curve. It sends that speed unless it matches the speed the
 * device last reported. Open must succeed on the temperature and setting services before Run is
 * used, and Close closes those two.
 */
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.FanSpeed;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.Service.Temperature;
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
using System;
using System.Diagnostics.CodeAnalysis;

namespace BLEServiceController.Service
{

    public class UpdateFanSpeedService : OpenableService, RunnableService
    {
        TemperatureService tempService;
        FanSpeedSettingService fanSettingService;
        FanSpeedModeService fanSpeedModeService;
        FanSpeedPrepareService fanSpeedPrepareService;
        FanSpeedEndSmartService fanSpeedEndSmartService;
        /// <summary>
        /// Holds the target speed from the latest consult result; a non-zero match with the
        /// computed speed skips the write.
        /// </summary>
        UInt16 lastConsultSpeed;
        public UpdateFanSpeedService(TemperatureService tempService, FanSpeedSettingService fanSettingService,
                FanSpeedModeService fanSpeedModeService, FanSpeedPrepareService fanSpeedPrepareService, FanSpeedEndSmartService fanSpeedEndSmartService)
        {
            this.tempService = tempService;
            this.fanSettingService = fanSettingService;
            this.fanSpeedModeService = fanSpeedModeService;
            this.fanSpeedPrepareService = fanSpeedPrepareService;
            this.fanSpeedEndSmartService = fanSpeedEndSmartService;
        }

        public void Close()
        {
            tempService.Close();
            fanSettingService.Close();
        }

        public bool Open()
        {
            if (!tempService.Open())
                return false;
            if (!fanSettingService.Open())
                return false;
            return true;
        }
        FanSpeedDeviceMode lastMode = FanSpeedDeviceMode.Auto;
        FanSpeedDeviceMode currentMode = FanSpeedDeviceMode.Auto;
        /// <summary>
        /// Setting the property moves the previous value into lastMode, so each assignment can be
        /// compared with the mode seen on the prior call.
        /// </summary>
        FanSpeedDeviceMode CurrentMode
        {
            get
            {
                return currentMode;
            }
            set
            {
                lastMode = currentMode;
                currentMode = value;
            }
        }
        /// <summary>
        /// 非程序导致的、设备被迫脱离智能变频模式
        /// </summary>
        public bool FromSmartForced2Top(ref OutputCollection output)
        {
            // The setter keeps the prior value, so this detects a Smart-to-other change between
            // two successive calls: Smart then Auto returns true once, and Auto then Auto returns
            // false.
            CurrentMode = output.DeviceMode;
            if (lastMode == FanSpeedDeviceMode.Smart && CurrentMode != lastMode)
            {
                StaticLog.Log.Info(this, 0, "非服务端原因导致设备风扇离开智能变频模式");
                return true;
            }
            return false;
        }

        private bool StopSmartMode()
        {
            fanSpeedEndSmartService.Run();
            return true;
        }
        public bool Run(ref OutputCollection output)
        {
            if (FromSmartForced2Top(ref output))
            {
                // The mode service is put into integer mode, so later calls take the integer-mode
                // branch and keep ending smart mode.
                fanSpeedModeService.SwitchTo(FanSpeedMode.FanSpeedIntegerMode);
                return StopSmartMode();
            }

            lastConsultSpeed = output.FanSpeedConsultResult.TargetSpeed;

            if (fanSpeedModeService.CurrentMode() == FanSpeedMode.FanSpeedIntegerMode)
            {
                var x = fanSpeedModeService.CurrentMode();
                return StopSmartMode();
            }
            if (output.FanSpeedMode == FanSpeedMode.FanSpeedForcedMode)
                return StopSmartMode();



            // If the device cannot be prepared for smart mode, no speed is written and Run reports
            // failure.
            if (fanSpeedPrepareService.CheckAndStart() == false)
                return false;



            // Marking the output Smart feeds the next FromSmartForced2Top check as the prior mode.
            output.DeviceMode = FanSpeedDeviceMode.Smart;
            fanSpeedModeService.UpdateCurve(output.ConnectBLEDeviceType);
            var cpu = tempService.LastRecordCPUTemperature;
            var gpu = tempService.LastRecordGPUTemperature;
            UInt16 e = fanSpeedModeService.Convert(cpu, gpu);

            StaticLog.Log.Info(this, 0, $"-> cpu_temp:{cpu}_gpu_temp:{gpu}_Speed:{e}");

            // If the device reported 2000 and the curve also gives 2000, nothing is sent; a
            // computed 0 or any mismatch is sent.
            if (e == lastConsultSpeed && e != 0) return true;
            // The value is cleared before writing and is reloaded from the consult result at the
            // start of the next call.
            lastConsultSpeed = 0;

            return fanSettingService.UpdateFanSpeedData(e);
        }
    }
}
