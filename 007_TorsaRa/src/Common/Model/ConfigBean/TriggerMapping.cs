/*
 * Builds default left and right trigger settings for a device. Each trigger gets its own curve,
 * with control points (127,127) and (255,255) and zero 0. On devices that support auto triggers,
 * each trigger also gets an auto-trigger object, but only the left one is filled in with mode 1, a
 * vibration binding and mixed parameters. Trigger.Type is left at 0.
 */
using TorsaRa.Common.Config;
using LibCommon.Utils;
using System;

namespace TorsaRa.Common.Model.ConfigBean
{
    public class TriggerMappingBean
    {
        public Trigger LeftTrigger { get; set; }

        public Trigger RightTrigger { get; set; }

        public TriggerMappingBean(int deviceId, int configId)
        {
            int index0 = 0;


            Trigger trigger0 = new Trigger();
            Trigger trigger1 = new Trigger();

            // A configId outside the default trigger-mode table is moved to its last index; with 3
            // entries, for example, -1 and 5 both become 2.
            if (configId < 0 || configId >= GamePadConfig.DefaultConfig.triggerConfigMode.Length)
            {
                configId = GamePadConfig.DefaultConfig.triggerConfigMode.Length - 1;
            }

            if (GamePadVersionUtils.IsSupportAutoTrigger(deviceId))
            {
                trigger0.AutoTrigger = new Autotrigger();
                trigger0.AutoTrigger.Mode = 1;
                Vibrationbind vibrationbindbean = new Vibrationbind();
                trigger0.AutoTrigger.VibrationBind = vibrationbindbean;
                trigger0.AutoTrigger.MixedBorder = 0;
                // The first byte is read from the default params table at row Mode (1) and column
                // index0 (0). The other four bytes are fixed.
                trigger0.AutoTrigger.MixedParams = new byte[] { GamePadConfig.DefaultConfig.triggerModeParams[trigger0.AutoTrigger.Mode, index0], 2, 3, 4, 6 };
                trigger1.AutoTrigger = new Autotrigger();
            }
            else
            {
                // Without auto-trigger support, both AutoTrigger properties are null, so readers
                // must check for null.
                trigger0.AutoTrigger = null;
                trigger1.AutoTrigger = null;
            }

            Curve dataBean1 = new Curve();
            dataBean1.Zero = 0;
            dataBean1.Point0_X = 127; dataBean1.Point0_Y = 127;
            dataBean1.Point1_X = 255; dataBean1.Point1_Y = 255;

            // A separate Curve instance is used so that changing one trigger's curve leaves the
            // other trigger unchanged.
            Curve dataBean2 = new Curve();
            dataBean2.Zero = 0;
            dataBean2.Point0_X = 127; dataBean2.Point0_Y = 127;
            dataBean2.Point1_X = 255; dataBean2.Point1_Y = 255;
            trigger0.curve = dataBean1;
            trigger1.curve = dataBean2;

            LeftTrigger = trigger0;
            RightTrigger = trigger1;
        }
    }

    public class Trigger
    {
        public int Type { get; set; }

        public Curve curve { get; set; }

        public Autotrigger AutoTrigger { get; set; }
    }
    public class Curve
    {
        public int Zero { get; set; }

        public int Point0_X { get; set; }

        public int Point0_Y { get; set; }

        public int Point1_X { get; set; }

        public int Point1_Y { get; set; }
    }

    public class Autotrigger
    {
        public Vibrationbind VibrationBind { get; set; }


        public int MixedBorder { get; set; }


        public byte[] MixedParams { get; set; }

        public int Mode { get; set; }
    }

    public class Vibrationbind
    {
        public int type { get; set; }

        public int minFilter { get; set; }

        public int scale { get; set; }

        public int[] triggerParams { get; set; }
    }
}
