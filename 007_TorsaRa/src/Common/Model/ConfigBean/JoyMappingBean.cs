/*
 * Builds the default stick settings. The left and right sticks get identical curves and separate
 * configs created with index 0 and 1.
 */
namespace TorsaRa.Common.Model.ConfigBean
{
    /// <summary>
    /// 摇杆的映射
    /// </summary>
    public class JoyMappingBean
    {
        public JoyStickBean LeftJoystic { get; set; }

        public JoyStickBean RightJoystic { get; set; }

        public JoyMappingBean()
        {
            // Each stick gets its own curve object, so changing one side's curve later does not
            // alter the other.
            JoyStickBean leftJoystic = new JoyStickBean();
            JoyStickCuver lcuver = new JoyStickCuver();
            // Both curve points sit on the diagonal, at (0x40,0x40) and (0x7F,0x7F), so x and y
            // match at each point.
            lcuver.Zero = 0x0000;
            lcuver.Point0_X = 0x0040;
            lcuver.Point0_Y = 0x0040;
            lcuver.Point1_X = 0x007F;
            lcuver.Point1_Y = 0x007F;

            leftJoystic.Curve = lcuver;
            JoyStickConfig lConfig = new JoyStickConfig(0);
            leftJoystic.Config = lConfig;

            LeftJoystic = leftJoystic;

            JoyStickBean rightJoystic = new JoyStickBean();
            JoyStickCuver rcuver = new JoyStickCuver();
            rcuver.Zero = 0x0000;
            rcuver.Point0_X = 0x0040;
            rcuver.Point0_Y = 0x0040;
            rcuver.Point1_X = 0x007F;
            rcuver.Point1_Y = 0x007F;

            rightJoystic.Curve = rcuver;
            JoyStickConfig rConfig = new JoyStickConfig(1);
            rightJoystic.Config = rConfig;

            RightJoystic = rightJoystic;

        }
    }


}
