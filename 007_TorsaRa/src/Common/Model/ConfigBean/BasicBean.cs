/*
 * Groups the LED, vibration motor and lunpan mapping settings of a profile. The integer
 * constructor fills in defaults. K1-series devices take LED mode, brightness and color from
 * per-profile default tables chosen by configId. Other devices take one shared default. The motor
 * and lunpan parts start from their own parameterless defaults.
 */
using System.Collections.Generic;

namespace TorsaRa.Common.Model.ConfigBean
{
    public class BasicBean
    {

        /// <summary>
        /// Leaves all three parts null until the properties are set.
        /// </summary>
        public BasicBean()
        { }
        /// <summary>
        /// 基础构造方法
        /// </summary>
        /// <param name="led">灯光</param>
        /// <param name="motor">震动电机</param>
        /// <param name="lunpanMapping">轮盘映射</param>
        public BasicBean(LedBean led, MotorBean motor, LunpanMappingBean lunpanMapping)
        {
            this.Led = led;
            this.Motor = motor;
            this.LunpanMapping = lunpanMapping;
        }

        public BasicBean(int deviceId, int configId = 0)
        {
            // Header and period are the same for every device; only mode, brightness and color
            // depend on the device kind.
            LedBean led = new();
            led.Header = 0x20;
            led.Peroid = 30;

            MotorBean motor;
            LunpanMappingBean lunpanMapping;
            if (LibCommon.Utils.GamePadVersionUtils.IsK1Serial(deviceId))
            {
                // Out-of-range ids are clamped to the last row instead of throwing: with four
                // entries, configId 7 or -1 both become 3. The same index is then used for the
                // light and RGB tables.
                if (configId < 0 || configId >= Config.GamePadConfig.DefaultConfig.defaultLedModeConfigS.Length)
                {
                    configId = Config.GamePadConfig.DefaultConfig.defaultLedModeConfigS.Length - 1;
                }
                led.Mode = Config.GamePadConfig.DefaultConfig.defaultLedModeConfigS[configId];
                led.Light = Config.GamePadConfig.DefaultConfig.defaultLedLightConfigS[configId];
                // Each row of the two-dimensional RGB table holds the three rgb components in
                // columns 0 to 2.
                List<int> rgb = new List<int>() {
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 0],
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 1],
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfigS[configId, 2] };
                // Both color slots get the same three values from one shared list.
                led.RgbColor0.AddRange(rgb);
                led.RgbColor1.AddRange(rgb);
            }
            else
            {
                // configId is ignored on this path.
                led.Mode = Config.GamePadConfig.DefaultConfig.defaultLedModeConfig;
                led.Light = Config.GamePadConfig.DefaultConfig.defaultLedLightConfig;
                List<int> rgb = new List<int>() {
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfig[0],
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfig[1],
                Config.GamePadConfig.DefaultConfig.defaultLedRgbConfig[2] };
                led.RgbColor0.AddRange(rgb);
                led.RgbColor1.AddRange(rgb);
            }

            this.Led = led;

            motor = new MotorBean();
            Motor = motor;

            lunpanMapping = new LunpanMappingBean();
            LunpanMapping = lunpanMapping;
        }
        public LunpanMappingBean LunpanMapping { get { return _lunpanMapping; } set { _lunpanMapping = value; } }
        public MotorBean Motor { get { return _motor; } set { _motor = value; } }


        public LedBean Led { get { return _led; } set { _led = value; } }

        private LedBean _led;
        private MotorBean _motor;
        private LunpanMappingBean _lunpanMapping;
    }
}
