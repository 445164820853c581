/*
 * Chooses between an intelligent curve, a user-editable manual curve and a stopped fan, and turns
 * CPU and GPU temperatures into a fan speed through whichever converter goes with the current mode
 * state. Each state's SwitchTo decides which target modes it accepts and swaps the converter when
 * moving to or from manual mode, so the converter and the current state change together. Convert
 * returns 0 when stopped and makes sure the intelligent service has a charge mode before
 * delegating, while SetValue edits points only while the manual service is the converter. Open and
 * Close start and stop both services together.
 */
using BLEServiceController.Algorithm;
using BLEServiceController.Options;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;

namespace BLEServiceController.Service.Temperature
{
    
    /**
     * 用风扇模式（智能/手动/停止）作为中介者，间接控制风扇速度转速曲线的关联类
     */
    public class FanSpeedModeService : ModeSwitcher<FanSpeedMode>,
        OpenableService, ConfigurableService,TemperatureDataConverter , ChangeableMap
            
    {
        /// <summary>
        /// Delegate used by Convert; the constructor sets it to ifss, a switch into Manually sets
        /// it to mfss and a switch back into Intelligent sets it to ifss again.
        /// </summary>
        internal TemperatureDataConverter converter;
        internal IntelligentFanSpeedService ifss;
        internal ManualFanSpeedService mfss;
        /// <summary>
        /// Fills ifss.ChargeMode when Convert finds it unset.
        /// </summary>
        private GetFastChargeModeService getFastCharge;

        public FanSpeedModeService(IntelligentFanSpeedService ifss, ManualFanSpeedService mfss, GetFastChargeModeService getFastCharge)
        {
            
            this[FanSpeedMode.Intelligent] = new IntelligentFanSpeedModeState(this);
            this[FanSpeedMode.Manually] = new ManualFanSpeedModeState(this);
            this[FanSpeedMode.Stop] = new StopFanSpeedModeState(this);
            currentMode = this[FanSpeedMode.Intelligent];
            this.ifss = ifss;
            this.mfss = mfss;
            this.converter = ifss;
            this.getFastCharge = getFastCharge;
        }

        public FanSpeedMode CurrentMode()
        {
            // Treats a missing state as Stop.
            return this.currentMode == null ? FanSpeedMode.Stop : this.currentMode.Type();
        }
        public void Close()
        {
            ifss.Close();
            mfss.Close();
        }

        public bool Open()
        {
            if (!ifss.Open())
            {
                return false;
            }
            // Reset runs even when ifss was already open and its own Open skipped it, so reopening
            // rebuilds the curves from the current device type and charge mode.
            ifss.Reset();
            if(!mfss.Open())
            {
                return false;
            };
            return true;

        }

        public void SetDeviceType(TestBLEDeviceType deviceType)
        {
            ifss.DeviceType = deviceType;
        }

        public void UpdateCurve(TestBLEDeviceType deviceType)
        {
            ifss.DeviceType = deviceType;
            ifss.UpdateCurve();
            //调用ifss更新曲线
        }

        public ushort Convert(double cpu_temp, double gpu_temp)
        {
            // Stop returns 0 before any charge-mode lookup.
            if(currentMode.Type() == FanSpeedMode.Stop)
            {
                return 0;
            }
            // The lookup writes into ifss.ChargeMode and Reset rebuilds the curves from it; this
            // runs in manual mode too, and for Z2PlusCYQ Reset clears ChargeMode again, so the
            // next call queries once more.
            if (!ifss.ChargeMode.HasValue)
            { 
                getFastCharge.GetFastChargeMode(out ifss.ChargeMode);
                ifss.Reset();
            };
            return converter.Convert(cpu_temp, gpu_temp);
        }

        public bool SetValue(double key, double percentage)
        {
            // Edits are accepted only while mfss is the converter: false in Intelligent and in
            // Stop entered from Intelligent, but passed through in Stop entered from Manually,
            // where the converter stays mfss.
            if (converter != this.mfss)
                return false;
            return mfss.SetValue(key, percentage);
        }

        
        public bool Config(ref InputCollection config)
        {
            var fanSpeedConfig = config.FanSpeedConfig;
            this.SwitchTo(fanSpeedConfig.FanSpeedMode);
            // mfss is switched and configured whenever Manually is requested, even from Stop,
            // whose state ignores that request, so mfss's result is returned while the fan stays
            // stopped.
            if (fanSpeedConfig.FanSpeedMode == FanSpeedMode.Manually)
            {
                this.mfss.SwitchTo(fanSpeedConfig.ManualFanSpeedMode);
                return this.mfss.Config(ref config);
            }
            return true;
        }

        public void ResetConfig()
        {
            // Stop and Manually both accept Intelligent and restore ifss as converter; from
            // Intelligent the request changes nothing.
            this.SwitchTo(FanSpeedMode.Intelligent);
            this.mfss.ResetConfig();
            
        }
    }

    internal class IntelligentFanSpeedModeState : ModeState<FanSpeedMode>
    {
        public IntelligentFanSpeedModeState(FanSpeedModeService s) : base(s)
        {
            
        }

        public override FanSpeedMode Type() => FanSpeedMode.Intelligent;

        /// <summary>
        /// From Intelligent, Stop and Manually are valid targets; Manually also makes mfss the
        /// converter. Any other request leaves the state unchanged.
        /// </summary>
        public override void SwitchTo(FanSpeedMode mode)
        {
            var s = (FanSpeedModeService)switcher;
            
            if (mode == FanSpeedMode.Stop)
            {
                s.currentMode = s[mode];
                
            }
            if (mode == FanSpeedMode.Manually)
            {
                s.converter = s.mfss;
                s.currentMode = s[mode];
            }
        }
    }

    internal class ManualFanSpeedModeState : ModeState<FanSpeedMode>
    {
        public ManualFanSpeedModeState(FanSpeedModeService s) : base(s)
        {

        }

        public override FanSpeedMode Type() => FanSpeedMode.Manually;

        /// <summary>
        /// From Manually, Stop and Intelligent are valid targets; Intelligent makes ifss the
        /// converter again.
        /// </summary>
        public override void SwitchTo(FanSpeedMode mode)
        {
            var s = (FanSpeedModeService)switcher;
            if (mode == FanSpeedMode.Intelligent)
            {
                s.converter = s.ifss;
            }
            if (mode == FanSpeedMode.Stop || mode == FanSpeedMode.Intelligent)
            {
                s.currentMode = s[mode];
            }
        }
    }

    internal class StopFanSpeedModeState : ModeState<FanSpeedMode>
    {
        public StopFanSpeedModeState(FanSpeedModeService s) : base(s)
        {

        }

        public override FanSpeedMode Type() => FanSpeedMode.Stop;

        /// <summary>
        /// Only Intelligent leaves Stop, always with ifss as converter; a Manually request is
        /// ignored, so reaching manual mode from Stop takes two switches.
        /// </summary>
        public override void SwitchTo(FanSpeedMode mode)
        {
            var s = (FanSpeedModeService)switcher;
            if(mode == FanSpeedMode.Intelligent)
            {
                s.converter = s.ifss;
                s.currentMode = s[mode];
            }
        }
    }
}
