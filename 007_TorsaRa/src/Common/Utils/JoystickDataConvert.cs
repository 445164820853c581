using System;
using System.Windows;
using TorsaRa.Common.Model.UI;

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

        /// <summary>
        /// Slope of the line through a and b; a vertical line gives positive infinity.
        /// </summary>
        public static double CalculateSlope(Point a, Point b)
        {
            if (b.X == a.X) return double.PositiveInfinity;
            return (b.Y - a.Y) / (b.X - a.X);
        }

        /// <summary>
        /// 计算差值串: samples one stick's shown curve (dead-zone start, p1, p2, edge end) at even
        /// steps of the stick travel into points, in pad units (0..128); the pad reads this table
        /// from the joystick extra data. Travel inside the centre dead zone gives 0. getY is the
        /// view model's line through two points.
        /// </summary>
        public static void CalculateCurvePoints(byte[] points, int center, int edge, DraggablePointViewModel p1, DraggablePointViewModel p2, Func<int, Point, Point, int> getY)
        {
            Point[] line =
            {
                new Point(ShowDataToGamepadData(Math.Max(center, 0)), ShowDataToGamepadData(Math.Max(-center, 0))),
                new Point(UIToGamepadData((int)p1.X), UIToGamepadData((int)p1.Y)),
                new Point(UIToGamepadData((int)p2.X), UIToGamepadData((int)p2.Y)),
                new Point(ShowDataToGamepadData(100 - Math.Max(edge, 0)), ShowDataToGamepadData(100 - Math.Max(-edge, 0)))
            };
            for (int i = 0; i < points.Length; i++)
            {
                int x = i * GamepadMaxValue / (points.Length - 1);
                int s = x <= line[1].X ? 0 : x <= line[2].X ? 1 : 2;
                int y = x < line[0].X ? 0 : x >= line[3].X ? (int)line[3].Y : getY(x, line[s], line[s + 1]);
                points[i] = (byte)Math.Clamp(y, 0, GamepadMaxValue);
            }
        }
    }
}
