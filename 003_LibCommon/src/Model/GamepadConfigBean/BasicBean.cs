/*
 * Holds the basic section of a configuration: LED, newer LED, motor and LunpanMapping settings.
 * The parameterless constructor creates all four parts, and the three-argument one stores the
 * given objects as passed. The deviceId constructor builds an LedBean from the DefaultConfig
 * tables, using the per-index tables when GamePadVersionUtils.IsK1Serial(deviceId) is true and the
 * single defaults otherwise, and adds a fresh motor and LunpanMapping. Neither of the last two
 * constructors sets NewLedConfig, so it stays null there.
 */
using System.Collections.Generic;

namespace LibCommon.Model.GamepadConfigBean
{
    public class BasicBean
    {
        #region led

        private LedBean _led;
        #endregion

        #region newLedConfigBean

        private NewLedConfigBean _newLedConfig;
        #endregion
        #region motor

        private MotorBean _motor;
        #endregion
        #region lunpanMapping

        private LunpanMappingBean _lunpanMapping;

        public BasicBean()
        {
            _led = new LedBean();
            _newLedConfig = new NewLedConfigBean();
            _motor = new MotorBean();
            _lunpanMapping = new LunpanMappingBean();
        }

        public BasicBean(LedBean led, MotorBean motor, LunpanMappingBean lunpanMapping)
        {
            this.Led = led;
            this.Motor = motor;
            this.LunpanMapping = lunpanMapping;
        }
        public BasicBean(int deviceId, int configId=0)
        {
            LibCommon.Model.GamepadConfigBean.LedBean led = new LibCommon.Model.GamepadConfigBean.LedBean();
            // Header and Peroid get the same values on both device paths; only mode, light and
            // colour differ.
            led.Header = 0x20;
            led.Peroid = 30;
            if (LibCommon.Utils.GamePadVersionUtils.IsK1Serial(deviceId))
            {
                //好像这里是传一个index值使用的
                if (configId < 0 || configId >= LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedModeConfigS.Length)
                {
                    // Any configId below zero, or at or past the length of the mode table, falls
                    // back to the last entry; with a four-entry table, both -1 and 7 become 3.
                    configId = LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedModeConfigS.Length - 1;
                }
                led.Mode = LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedModeConfigS[configId];
                // The light and RGB tables are read with the same index, so they need at least as
                // many rows as the mode table, whose length is the only one checked.
                led.Light = LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedLightConfigS[configId];
                List<int> rgbList = new List<int>();
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 0]);
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 1]);
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 2]);

                // AddRange copies the three values into each list, so RgbColor0 and RgbColor1 hold
                // equal values but stay separate lists; both start empty in LedBean, so each ends
                // with three items.
                led.RgbColor0.AddRange(rgbList);
                led.RgbColor1.AddRange(rgbList);
            }
            else
            {
                led.Mode = LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedModeConfig;
                led.Light = LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedLightConfig;
                List<int> rgbList = new List<int>();
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfig[0]);
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfig[1]);
                rgbList.Add(LibCommon.Common.Constant.GamePadConfig.DefaultConfig.defaultLedRgbConfig[2]);

                led.RgbColor0.AddRange(rgbList);
                led.RgbColor1.AddRange(rgbList);
            }
            this.Led = led;
            LibCommon.Model.GamepadConfigBean.MotorBean motor = new LibCommon.Model.GamepadConfigBean.MotorBean();
            this.Motor = motor;
            LibCommon.Model.GamepadConfigBean.LunpanMappingBean lunpanMapping = new LibCommon.Model.GamepadConfigBean.LunpanMappingBean();
            this.LunpanMapping = lunpanMapping;
        }
        #endregion
        public LunpanMappingBean LunpanMapping
        {
            get { return _lunpanMapping; }
            set { _lunpanMapping = value; }
        }

        public MotorBean Motor
        {
            get { return _motor; }
            set { _motor = value; }
        }

        public LedBean Led
        {
            get { return _led; }
            set { _led = value; }
        }
        public NewLedConfigBean NewLedConfig
        {
            get { return _newLedConfig; }
            set { _newLedConfig = value; }
        }
    }
}
