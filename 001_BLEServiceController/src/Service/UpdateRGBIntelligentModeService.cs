/*
 * Keeps the device's intelligent RGB effect in step with settings and temperatures. Config stores
 * the RGB modes and fan type from the input. Each Run picks an effect and writes it to the output,
 * then sends it through the set-mode service only when the intelligent-mode service reports a
 * change. BS2-family devices follow their own rules, based on forced fan mode, smart mode and fan
 * type. Other devices map the RGB mode and the last recorded CPU and GPU temperatures through
 * Convert. Open opens all three services, and Close closes them.
 */
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.RGB;
using BLEServiceController.Service.Temperature;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;

namespace BLEServiceController.Service
{
    public class UpdateRGBIntelligentModeService : OpenableService, RunnableService, ConfigurableService
    {
        RGBSetIntelligentModeService RGBSetIntelligentModeService;
        RGBIntelligentModeService RGBIntelligentModeService;
        TemperatureService TemperatureService;
        Middleware.Base.Struct.RGB.RGBMode rgbMode;
        Middleware.Base.Struct.RGB.BS2RGBMode BS2rgbSmartMode;
        Middleware.Base.Struct.RGB.BS2RGBMode BS2rgbMode;
        Middleware.Base.Struct.FanSpeed.FanSpeedType FanSpeedType;

        public UpdateRGBIntelligentModeService(RGBSetIntelligentModeService rGBSetIntelligentModeService, RGBIntelligentModeService rGBIntelligentModeService,
            TemperatureService TemperatureService)
        {
            this.RGBSetIntelligentModeService = rGBSetIntelligentModeService;
            this.RGBIntelligentModeService = rGBIntelligentModeService;
            this.TemperatureService = TemperatureService;
        }

        public void Close()
        {
            RGBSetIntelligentModeService.Close();
            RGBIntelligentModeService.Close();
            TemperatureService.Close();
        }

        public bool Config(ref InputCollection config)
        {
            rgbMode = config.RGBMode;
            BS2rgbSmartMode = config.BS2SmartRGBMode;
            BS2rgbMode = config.BS2RGBMode;
            FanSpeedType = config.FanSpeedType;
            return true;
        }

        public bool Open()
        {
            if (!RGBIntelligentModeService.Open()) return false;
            if (!RGBSetIntelligentModeService.Open()) return false;
            if (!TemperatureService.Open()) return false;
            return true;
        }

        public void ResetConfig()
        {
            // Only the non-BS2 mode returns to Default; the BS2 modes and the fan type keep their
            // configured values.
            rgbMode = Middleware.Base.Struct.RGB.RGBMode.Default;
        }

        public bool Run(ref OutputCollection output)
        {
            if (output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2 ||
                output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2_7Color||
                output.ConnectBLEDeviceType == Middleware.Base.TestBLEDeviceType.BS2_Pro)
            {
                // Forced fan mode sends breath on every call, without the change check used in the
                // other branches.
                if (output.TempFanSpeedMode == FanSpeedMode.FanSpeedForcedMode)
                    return RGBSetIntelligentModeService.SetMode(Middleware.Base.Struct.RGB.RGBIntelligentMode.breath);
                // Outside INTELLIGENT smart mode, only the Cylclone fan type sends anything, and
                // only breath after ModeChanged reports a change; any other fan type returns true
                // without sending.
                if (BS2rgbSmartMode != Middleware.Base.Struct.RGB.BS2RGBMode.INTELLIGENT)
                {
                    if (FanSpeedType == Middleware.Base.Struct.FanSpeed.FanSpeedType.Cylclone)
                    {
                        RGBIntelligentModeService.CurrentMode = Middleware.Base.Struct.RGB.RGBIntelligentMode.breath;
                        if (RGBIntelligentModeService.ModeChanged())
                            return RGBSetIntelligentModeService.SetMode(Middleware.Base.Struct.RGB.RGBIntelligentMode.breath);
                    }
                    return true;
                }
                double cpuTmp = TemperatureService.LastRecordCPUTemperature;
                double gpuTmp = TemperatureService.LastRecordGPUTemperature;
                var m = Middleware.Base.Struct.RGB.RGBIntelligentMode.breath;
                // Precision fan type fixes the effect at breath and sets CurrentMode directly;
                // other fan types let ConvertBS2 pick from the smart mode and temperatures.
                if (FanSpeedType == Middleware.Base.Struct.FanSpeed.FanSpeedType.Precision)
                {
                    m = Middleware.Base.Struct.RGB.RGBIntelligentMode.breath;

                    RGBIntelligentModeService.CurrentMode = m;
                }
                else
                {
                    m = RGBIntelligentModeService.ConvertBS2(BS2rgbSmartMode, cpuTmp, gpuTmp);
                }
                // The chosen effect goes into the output even when nothing is sent.
                output.RGBIntelligentMode = m;
                if (RGBIntelligentModeService.ModeChanged())
                    return RGBSetIntelligentModeService.SetMode(m);
                return true;
            }
            else
            {
                double cpuTmp = TemperatureService.LastRecordCPUTemperature;
                double gpuTmp = TemperatureService.LastRecordGPUTemperature;
                var m = RGBIntelligentModeService.Convert(rgbMode, cpuTmp, gpuTmp);
                output.RGBIntelligentMode = m;
                if (RGBIntelligentModeService.ModeChanged())
                    return RGBSetIntelligentModeService.SetMode(m);
                return true;
            }
        }

    }
}
