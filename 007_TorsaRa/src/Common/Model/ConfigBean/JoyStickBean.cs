/*
 * Plain data holders for joystick settings. A JoyStickBean pairs a response curve (a zero value
 * and two control points) with a config holding map type, sensitivities, dead zone and direction
 * count.
 */
namespace TorsaRa.Common.Model.ConfigBean
{
    public class JoyStickBean
    {
        public JoyStickCuver Curve { get; set; }

        public JoyStickConfig Config { get; set; }
    }

    public class JoyStickCuver
    {
        public int Zero { get; set; }

        public int Point0_X { get; set; }

        public int Point0_Y { get; set; }

        public int Point1_X { get; set; }

        public int Point1_Y { get; set; }
    }

    public class JoyStickConfig
    {
        public object OpenMethod { get; set; }

        public int MapType { get; set; }

        public object MapData { get; set; }

        public double Sens { get; set; }

        public double SensX { get; set; }

        public double SensY { get; set; }

        public int DeadZone { get; set; }

        public object DirectAlg { get; set; }

        public int DirectNum { get; set; }

        /// <summary>
        /// Only the map type is passed in. The direction count defaults to 8, overall sensitivity
        /// to 1.0 and both per-axis sensitivities to 0.06. DeadZone stays 0, and the object-typed
        /// fields stay null.
        /// </summary>
        public JoyStickConfig(int mapType)
        {
            MapType = mapType;

            DirectNum = 8;

            Sens = 1.0;
            SensX = 0.06;
            SensY = 0.06;
        }
    }
}
