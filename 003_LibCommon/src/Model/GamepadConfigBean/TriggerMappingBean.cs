/*
 * Builds the left and right trigger settings, either as plain defaults or from a device id and a
 * config id. The second constructor clamps the config id, gives the left trigger an automatic mode
 * only when the device supports it, and gives each trigger its own curve with the same values.
 */
using LibCommon.Common.Constant;
using LibCommon.Common.Constant.GamePadConfig;
using LibCommon.Utils;
namespace LibCommon.Model.GamepadConfigBean
{
    public class TriggerMappingBean : BaseDto
    {
        /// <summary>
        /// 扳机的总开关
        /// </summary>
        private bool _mainSwitch;
        /// <summary>
        /// 扳机的总开关
        /// </summary>
        public bool MainSwitch
        {
            get { return _mainSwitch; }
            set
            {
                _mainSwitch = value;
                OnPropertyChanged("MainSwitch");
            }
        }
        /// <summary>
        /// Type's setter stores the value without calling OnPropertyChanged, unlike MainSwitch.
        /// </summary>
        private int type;
        /// <summary>
        /// 扳机的模式
        /// </summary>
        public int Type { get => type; set => type = value; }
        public Trigger LeftTrigger { get; set; }
        public Trigger RightTrigger { get; set; }
        public TriggerMappingBean()
        {
            this.LeftTrigger = new Trigger();
            this.RightTrigger = new Trigger();

        }
        public TriggerMappingBean(int deviceId, int configId)
        {
            int index = 0;
            Trigger trigger = new Trigger();
            Trigger trigger2 = new Trigger();
            // An out-of-range configId falls back to the last index. For example, with a table
            // length of 4, a configId of -1 or 7 becomes 3.
            if (configId < 0 || configId >= DefaultConfig.triggerConfigMode.Length)
            {
                configId = DefaultConfig.triggerConfigMode.Length - 1;
            }
            if (GamePadVersionUtils.IsSupportAutoTrigger(deviceId))
            {
                trigger.AutoTrigger = new Autotrigger();
                trigger.AutoTrigger.Mode = 1; //配键的默认值
                Vibrationbind vibrationbind = new Vibrationbind();
                trigger.AutoTrigger.VibrationBind = vibrationbind;

                trigger.AutoTrigger.MixedBorder = 0;
                // The first of the five params comes from triggerModeParams at row Mode (1) and
                // column index (0); the other four are fixed at 2, 3, 4 and 6.
                trigger.AutoTrigger.MixedParams = new int[5]
                {
                    DefaultConfig.triggerModeParams[trigger.AutoTrigger.Mode,index],
                    2,3,4,6
                };
                // The right trigger gets a blank Autotrigger with Mode 0, a null VibrationBind and
                // null MixedParams.
                trigger2.AutoTrigger = new Autotrigger();
            }
            else
            {
                // Without support, both AutoTrigger references become null and replace the objects
                // Trigger's constructor made, so code that reads AutoTrigger has to handle null.
                trigger.AutoTrigger = null;
                trigger2.AutoTrigger = null;
            }
            // Each trigger gets a separate Curve object, so editing one trigger's curve leaves the
            // other unchanged. Both curves use zero 0 and points (127,127) and (255,255).
            Curve curve = new Curve();
            curve.Zero = 0;
            curve.Point0_X = 127;
            curve.Point0_Y = 127;
            curve.Point1_X = 255;
            curve.Point1_Y = 255;
            Curve curve2 = new Curve();
            curve2.Zero = 0;
            curve2.Point0_X = 127;
            curve2.Point0_Y = 127;
            curve2.Point1_X = 255;
            curve2.Point1_Y = 255;
            trigger.curve = curve;
            trigger2.curve = curve2;
            this.LeftTrigger = trigger;
            this.RightTrigger = trigger2;

        }
    }
}
