using System;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Converts stick curve values between the pad (0-128), the percent shown to the user (0-100)
    /// and the curve canvas (0-250). Curve points on the canvas are the left/top of a 30 px thumb,
    /// so a point's canvas value is its centre less PointHalf: pad 128 is canvas 235.
    /// </summary>
    public class JoystickDataConvert
    {
        public const int GamepadMaxValue = 128;
        public const int ShowMaxValue = 100;
        public const int UIMaxMaxValue = 250;
        private const int PointHalf = 15;

        public static int GamepadToUIData(double gamepadData)
        {
            return (int)Math.Round(gamepadData * (double)UIMaxMaxValue / GamepadMaxValue) - PointHalf;
        }

        public static int UIToGamepadData(double uiData)
        {
            return (int)Math.Round((uiData + PointHalf) * (double)GamepadMaxValue / UIMaxMaxValue);
        }

        public static int GamepadToShowData(double gamepadData)
        {
            return (int)Math.Round(gamepadData * (double)ShowMaxValue / GamepadMaxValue);
        }

        public static int ShowDataToGamepadData(double showData)
        {
            return (int)Math.Round(showData * (double)GamepadMaxValue / ShowMaxValue);
        }

        /// <summary>
        /// A percent as a thumb's canvas position, or as a plain canvas length when isUiLeft is
        /// false (dead zone widths).
        /// </summary>
        public static int ShowDataToUiData(int showData, bool isUiLeft = true)
        {
            return (int)Math.Round(ShowDataToUiData((double)showData)) - (isUiLeft ? PointHalf : 0);
        }

        /// <summary>
        /// A percent as a canvas coordinate of the curve lines.
        /// </summary>
        public static double ShowDataToUiData(double showData)
        {
            return showData * UIMaxMaxValue / ShowMaxValue;
        }
    }
}
