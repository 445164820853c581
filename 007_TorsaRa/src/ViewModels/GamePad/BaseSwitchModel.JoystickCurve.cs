/*
 * Drives the response-curve editor for the left and right joysticks. Preset commands place two
 * draggable knee points in UI coordinates, convert them back to gamepad units, write them into the
 * selected game config's curve, and then reapply the center and edge offsets through
 * UpdatePointByZeroEdge. RefreshLine and refreshLineR turn those points, plus the offsets, into
 * three connected line segments on a canvas whose Y axis convertBottom2Top flips. GetY supplies
 * straight-line interpolation to the shared curve-point calculator. The property setters notify
 * bound commands and views, and the stick-map and curve-type setters also write through to the
 * config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;

using LibCommon.Model.GamepadConfigBean;

using TorsaRa.Common;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.Views.GamePad;

using LibCommon;
using Newtonsoft.Json;
using Prism.Events;
using Prism.Commands;
using System.Windows.Threading;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using TorsaRa.Common.Model;

using Point = System.Windows.Point;
using LibCommon.Enums;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseSwitchModel : NavigationViewModel, IDeviceOperateData
    {
        /// <summary>
        /// Applies a left-stick preset chosen by the command parameter. "default", "classic",
        /// "fast" and "delay" rebuild both knee points. Any other value only marks the curve as
        /// custom (index 3) and keeps the points the user dragged. obj must not be null, because
        /// ToString is called on it directly.
        /// </summary>
        private void ExecuteAdjustCurveCommand(object obj)
        {
            int minX = 0;

            // Every preset first zeroes JoyCenter, JoyEdge and ZeroValueL, so the knee positions
            // below describe the curve with no dead zone or edge trim applied.
            if (obj.ToString() == "default")
            {
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;

                //左边点
                SelectedCurveTypeIndex = 0;
                // The knee sits halfway across the real stick range, capped at 127. For example, a
                // GamepadRealMaxXYValue of 200 gives 100, and 300 gives 150, which is clamped to
                // 127.
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);

                // Point coordinates are stored in UI units, so gamepad values are converted with
                // GamepadToUIData before they are assigned.
                Point1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };

                //右边点
                Point2 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(127d),
                    Y = JoystickDataConvert.GamepadToUIData(127d)
                };
            }
            else if (obj.ToString() == "classic")
            {
                // The classic preset places its points the same way as default. It uses integer
                // division for the midpoint and GamepadMaxValue for the end point. This branch
                // does not assign SelectedCurveTypeIndex, so the index keeps its previous value.
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;

                int x = (minX + GamepadRealMaxXYValue) / 2;
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                Point1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                Point2 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(JoystickDataConvert.GamepadMaxValue),
                    Y = JoystickDataConvert.GamepadToUIData(JoystickDataConvert.GamepadMaxValue)
                };
            }
            else if (obj.ToString() == "fast")
            {
                // The fast preset raises the knee to Y 96, so output climbs quicker over the first
                // half of travel. The end point is given directly in UI units, 235 on both axes.
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 96;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                SelectedCurveTypeIndex = 1;
                Point1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                Point2 = new DraggablePointViewModel { X = 235, Y = 235 };
            }
            else if (obj.ToString() == "delay")
            {
                // The delay preset lowers the knee to Y 32, which keeps output small over the
                // first half of travel. It shares the same midpoint X and end point as fast.
                SelectedCurveTypeIndex = 2;
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 32;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                Point1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                Point2 = new DraggablePointViewModel { X = 235, Y = 235 };
            }
            else
            {
                // A custom curve keeps Point1 and Point2 unchanged. They are still written to the
                // config below, so the stored curve always matches what is on screen.
                SelectedCurveTypeIndex = 3;
            }

            // The UI coordinates are truncated to int before conversion, so fractional drag
            // positions are dropped in the values sent to the gamepad config.
            var pt0 = JoystickDataConvert.UIToGamepadData((int)Point1.X);
            var pt1 = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
            var pt2 = JoystickDataConvert.UIToGamepadData((int)Point2.X);
            var pt3 = JoystickDataConvert.UIToGamepadData((int)Point2.Y);
            // Point0 is the knee and Point1 is the end point of the left-stick curve. These four
            // writes are the only place this method persists the preset.
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X = pt0;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y = pt1;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X = pt2;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y = pt3;
            // Presets run after the offsets were reset, so _joyCenter and _joyEdge normally reach
            // UpdatePointByZeroEdge as the freshly cleared values. A custom curve skips this step
            // and keeps its current offsets.
            if (SelectedCurveTypeIndex != 3)
                UpdatePointByZeroEdge(isLeft: true, _joyCenter, _joyEdge);
        }

        /// <summary>
        /// Evaluates the line through a and b at x. For example, a = (0,0) and b = (100,50) give k
        /// = 0.5 and c = 0, so x = 30 returns 15. Convert.ToInt32 rounds half to even, so an exact
        /// 2.5 becomes 2.
        /// </summary>
        private int GetY(int x, Point a, Point b)
        {
            double k = CalculateSlope(a, b);
            // When CalculateSlope reports positive infinity, the line equation cannot be used, so
            // a's Y is returned for every x.
            if (double.IsPositiveInfinity(k)) return (int)a.Y;

            double c = a.Y - a.X * k;
            //y = kx + c
            return Convert.ToInt32(k * x + c);
        }

        private double CalculateSlope(Point a, Point b) => JoystickDataConvert.CalculateSlope(a, b);

        /// <summary>
        /// Chooses the left or right set of center, edge and knee points, then lets
        /// JoystickDataConvert fill curve.Points, with GetY as the interpolator between points.
        /// </summary>
        private void CalculateCurvePoints(JoyStickCurve curve, bool isLeft)
            => JoystickDataConvert.CalculateCurvePoints(curve.Points, isLeft ? _joyCenter : _joyCenterR, isLeft ? _joyEdge : _joyEdgeR,
                isLeft ? Point1 : RPoint1, isLeft ? Point2 : RPoint2, GetY);

        /// <summary>
        /// The command is created lazily on first access and reused afterwards.
        /// </summary>
        public DelegateCommand<object> AdjustRightCurveCommand
        {
            get => _AdjustRightCurveCommand ?? (_AdjustRightCurveCommand = new DelegateCommand<object>(ExecuteAdjustRightCurveCommand));
        }
        /// <summary>
        /// Right-stick counterpart of ExecuteAdjustCurveCommand. It uses the same preset names and
        /// knee heights, but resets JoyCenterR, JoyEdgeR and ZeroValueR and writes to
        /// RightJoystic.Curve. The end point is always given in UI units as 235.
        /// </summary>
        private void ExecuteAdjustRightCurveCommand(object obj)
        {

            int minX = 0;

            if (obj.ToString() == "default")
            {
                SelectedRightCurveTypeIndex = 0;
                //左边点
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);

                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;

                RPoint1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };

                //右边点
                RPoint2 = new DraggablePointViewModel
                {
                    X = 235,
                    Y = 235
                };
            }
            else if (obj.ToString() == "classic")
            {
                // Here the classic preset uses integer division for the midpoint. It leaves
                // SelectedRightCurveTypeIndex unchanged, just as the left classic preset does with
                // its index.
                int x = (minX + GamepadRealMaxXYValue) / 2;
                int y = 64;
                // The right-stick presets clamp the knee to 127, the same as on the left stick.
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                RPoint1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                RPoint2 = new DraggablePointViewModel
                {
                    X = 235,
                    Y = 235
                };
            }
            else if (obj.ToString() == "fast")
            {
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 96;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                SelectedRightCurveTypeIndex = 1;
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                RPoint1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                RPoint2 = new DraggablePointViewModel { X = 235, Y = 235 };
            }
            else if (obj.ToString() == "delay")
            {
                int x = (int)((minX + GamepadRealMaxXYValue) * 0.5);
                int y = 32;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                SelectedRightCurveTypeIndex = 2;
                RPoint1 = new DraggablePointViewModel
                {
                    X = JoystickDataConvert.GamepadToUIData(x),
                    Y = JoystickDataConvert.GamepadToUIData(y),
                };
                RPoint2 = new DraggablePointViewModel { X = 235, Y = 235 };
            }
            else
            {
                // Any unrecognised parameter marks the right curve as custom. RPoint1 and RPoint2
                // stay as dragged.
                SelectedRightCurveTypeIndex = 3;
            }

            // Truncates the right-stick UI coordinates to int and converts them back to gamepad
            // units, the same way as the left stick.
            var pt0 = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
            var pt1 = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
            var pt2 = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
            var pt3 = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);

            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X = pt0;
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y = pt1;
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X = pt2;
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y = pt3;

            // Unlike the left-stick method, this one also copies the edited config into
            // App.SelGameConfig.
            App.SelGameConfig.Config = SelGameConfig.Config;
            if (SelectedRightCurveTypeIndex != 3)
                UpdatePointByZeroEdge(isLeft: false, _joyCenterR, _joyEdgeR);
        }

        /// <summary>
        /// Rebuilds the three left-curve segments. Line1 runs from the dead-zone start to Point1,
        /// Line2 runs from Point1 to Point2, and Line3 runs from Point2 to the edge end. PointHalf
        /// offsets each endpoint from the point's stored X and Y.
        /// </summary>
        private void RefreshLine()
        {
            Line1.X2 = Point1.X + PointHalf;
            // Point Y values count up from the bottom, while canvas Y grows downward, so each Y is
            // flipped before it is assigned.
            Line1.Y2 = convertBottom2Top(Point1.Y + PointHalf);//bottom
            Line2.X1 = Point1.X + PointHalf;
            Line2.Y1 = convertBottom2Top(Point1.Y + PointHalf);
            Line2.X2 = Point2.X + PointHalf;
            Line2.Y2 = convertBottom2Top(Point2.Y + PointHalf);
            Line3.X1 = Point2.X + PointHalf;
            Line3.Y1 = convertBottom2Top(Point2.Y + PointHalf);
            Line3.X2 = MaxUIValue - JoystickDataConvert.ShowDataToUiData(Math.Max(_joyEdge, 0), false);
            Line3.Y2 = convertBottom2Top(MaxUIValue);

            // A positive center moves the curve's start right along X. A negative center lifts the
            // start up along Y instead. For example, _joyCenter = 10 gives zero = 10 and min = 0,
            // while -10 gives zero = 0 and min = 10.
            int zero = _joyCenter > 0 ? _joyCenter : 0;//roc
            int min = _joyCenter >= 0 ? 0 : Math.Abs(_joyCenter);//toc
            // A positive edge pulls the end in along X, and a negative edge lowers the end along
            // Y. For example, _joyEdge = 15 gives edge = 85 and max = 100, while -15 gives edge =
            // 100 and max = 85.
            int edge = _joyEdge >= 0 ? 100 - _joyEdge : 100;//tec
            int max = _joyEdge >= 0 ? 100 : 100 - Math.Abs(_joyEdge);// rec

            // With the V3.1 joystick layout, the start X comes from the center offset. Otherwise
            // it is _zeroValueL scaled by 250/100, so 40 becomes 100.
            if (IsShowV31VersionJoystickConfig)
            {
                Line1.X1 = JoystickDataConvert.ShowDataToUiData(zero, false);
            }
            else
            {
                Line1.X1 = _zeroValueL * 250 / 100;
            }

            Line1.Y1 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData(min, false));//toc
            // These assignments set where Line3 finally ends, using the edge and max values
            // computed above.
            Line3.X2 = JoystickDataConvert.ShowDataToUiData(edge, false);
            Line3.Y2 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData(max, false));
        }

        /// <summary>
        /// Right-stick version of RefreshLine. It builds the same three segments from RPoint1,
        /// RPoint2, _joyCenterR, _joyEdgeR and _zeroValueR.
        /// </summary>
        private void refreshLineR()
        {
            RLine1.X2 = RPoint1.X + PointHalf;
            RLine1.Y2 = convertBottom2Top(RPoint1.Y + PointHalf);//bottom
            RLine2.X1 = RPoint1.X + PointHalf;
            RLine2.Y1 = convertBottom2Top(RPoint1.Y + PointHalf);
            RLine2.X2 = RPoint2.X + PointHalf;
            RLine2.Y2 = convertBottom2Top(RPoint2.Y + PointHalf);
            RLine3.X1 = RPoint2.X + PointHalf;
            RLine3.Y1 = convertBottom2Top(RPoint2.Y + PointHalf);
            RLine3.X2 = MaxUIValue - JoystickDataConvert.ShowDataToUiData(Math.Max(_joyEdgeR, 0), false);
            RLine3.Y2 = convertBottom2Top(MaxUIValue);


            // The test here is >= 0 rather than > 0. Both forms give zero = 0 when the center is
            // 0, so the start point matches the left-stick logic.
            int zero = _joyCenterR >= 0 ? _joyCenterR : 0;//roc
            int min = _joyCenterR >= 0 ? 0 : Math.Abs(_joyCenterR);//toc
            int edge = _joyEdgeR >= 0 ? 100 - _joyEdgeR : 100;//tec
            int max = _joyEdgeR >= 0 ? 100 : 100 - Math.Abs(_joyEdgeR);// rec

            if (IsShowV31VersionJoystickConfig)
            {
                RLine1.X1 = JoystickDataConvert.ShowDataToUiData(zero, false);
            }
            else
            {
                RLine1.X1 = _zeroValueR * 250 / 100;
            }

            RLine1.Y1 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData(min, false));//toc
            RLine3.X2 = JoystickDataConvert.ShowDataToUiData(edge, false);
            RLine3.Y2 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData(max, false));
        }

        /// <summary>
        /// Converts a bottom-based Y into a top-based canvas Y. For example, with MaxUIValue 250, a
        /// bottom value of 50 becomes 200.
        /// </summary>
        private double convertBottom2Top(double bottom)
        {
            return MaxUIValue - bottom;
        }
        /// <summary>
        /// The left knee point. Assigning an equal value does nothing. A new value raises the
        /// listed command notifications, then the change for Point1 itself.
        /// </summary>
        public DraggablePointViewModel Point1
        {
            get
            {
                return point1;
            }
            set
            {
                if (object.Equals(point1, value))
                {
                    return;
                }
                point1 = value;
                OnPropertyChanged(PropertyChangedArgs.AddCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);

                base.RaisePropertyChanged(nameof(Point1));
            }
        }
        /// <summary>
        /// The left end point. It raises the same notifications as Point1, except AddCommand.
        /// </summary>
        public DraggablePointViewModel Point2
        {
            get
            {
                return point2;
            }
            set
            {
                if (object.Equals(point2, value))
                {
                    return;
                }
                point2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);


                base.RaisePropertyChanged(nameof(Point2));
            }
        }

        /// <summary>
        /// The left segment from Point2 to the edge end. It notifies the drag, adjust, slider and
        /// zone-edge commands of both sticks before raising its own change.
        /// </summary>
        public LineViewModel Line3
        {
            get
            {
                return line3;
            }
            set
            {
                if (object.Equals(line3, value))
                {
                    return;
                }
                line3 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.SliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);

                base.RaisePropertyChanged(nameof(Line3));
            }
        }
        public LineViewModel Line2
        {
            get
            {
                return line2;
            }
            set
            {
                if (object.Equals(line2, value))
                {
                    return;
                }
                line2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);

                base.RaisePropertyChanged(nameof(Line2));
            }
        }
        /// <summary>
        /// The left segment from the dead-zone start to Point1. Replacing the LineViewModel object,
        /// rather than changing its coordinates, is what triggers these notifications.
        /// </summary>
        public LineViewModel Line1
        {
            get
            {
                return line1;
            }
            set
            {
                if (object.Equals(line1, value))
                {
                    return;
                }
                line1 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.SliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);

                base.RaisePropertyChanged(nameof(Line1));
            }
        }

        /// <summary>
        /// Displayed left edge value. It raises notifications only, and nothing here writes it into
        /// the config.
        /// </summary>
        public int ShowJoyEdgeL
        {
            get { return _showJoyEdgeL; }
            set
            {
                if (_showJoyEdgeL == value) return;
                _showJoyEdgeL = value;
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(ShowJoyEdgeL));
            }
        }

        public int ShowJoyEdgeR
        {
            get { return _showJoyEdgeR; }
            set
            {
                if (_showJoyEdgeR == value) return;
                _showJoyEdgeR = value;
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(ShowJoyEdgeR));
            }
        }

        /// <summary>
        /// The right knee point. It mirrors Point1 but notifies the right-stick drag commands.
        /// </summary>
        public DraggablePointViewModel RPoint1
        {
            get
            {
                return rpoint1;
            }
            set
            {
                if (object.Equals(rpoint1, value))
                {
                    return;
                }
                rpoint1 = value;
                OnPropertyChanged(PropertyChangedArgs.AddCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(RPoint1));
            }
        }
        public DraggablePointViewModel RPoint2
        {
            get
            {
                return rpoint2;
            }
            set
            {
                if (object.Equals(rpoint2, value))
                {
                    return;
                }
                rpoint2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);


                base.RaisePropertyChanged(nameof(RPoint2));
            }
        }
        /// <summary>
        /// The right segment from the dead-zone start to RPoint1. It raises the same notification
        /// set as Line1.
        /// </summary>
        public LineViewModel RLine1
        {
            get
            {
                return rLine1;
            }
            set
            {
                if (object.Equals(rLine1, value))
                {
                    return;
                }
                rLine1 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.SliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(RLine1));
            }
        }

        public LineViewModel RLine2
        {
            get
            {
                return rLine2;
            }
            set
            {
                if (object.Equals(rLine2, value))
                {
                    return;
                }
                rLine2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(RLine2));
            }
        }
        public LineViewModel RLine3
        {
            get
            {
                return rLine3;
            }
            set
            {
                if (object.Equals(rLine3, value))
                {
                    return;
                }
                rLine3 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.SliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                base.RaisePropertyChanged(nameof(RLine3));
            }
        }

        /// <summary>
        /// Selecting a right-stick mapping makes sure both stick configs exist before MapType is
        /// written. A missing right config is created with the chosen map Id, and a missing left
        /// one with 0. The result is then copied into App.SelGameConfig when that exists.
        /// </summary>
        public JoystickMap SelRightJoystickMap
        {
            get
            {
                return selRightJoystickMap;
            }
            set
            {
                if (object.Equals(selRightJoystickMap, value))
                {
                    return;
                }
                selRightJoystickMap = value;
                base.RaisePropertyChanged(nameof(SelRightJoystickMap));

                // Null checks come after the change is raised, so clearing the selection still
                // updates the view but leaves the config untouched.
                if (SelRightJoystickMap is not null && SelGameConfig != null)
                {
                    if (SelGameConfig.Config.JoyMapping.RightJoystic.Config == null)
                    {
                        SelGameConfig.Config.JoyMapping.RightJoystic.Config = new JoyStickConfig(SelRightJoystickMap.Id);
                    }

                    if (SelGameConfig.Config.JoyMapping.LeftJoystic.Config == null)
                    {
                        SelGameConfig.Config.JoyMapping.LeftJoystic.Config = new JoyStickConfig(0);
                    }

                    SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType = SelRightJoystickMap.Id;

                    if (App.SelGameConfig != null)
                    {
                        App.SelGameConfig.Config = SelGameConfig.Config;
                    }
                }
            }
        }

        public JoystickMap SelJoystickMap
        {
            get
            {
                return selJoystickMap;
            }
            set
            {
                if (object.Equals(selJoystickMap, value))
                {
                    return;
                }
                selJoystickMap = value;
                base.RaisePropertyChanged(nameof(SelJoystickMap));

                // Left-stick counterpart of SelRightJoystickMap. A missing right config is created
                // with 1. This setter does not copy the config into App.SelGameConfig.
                if (selJoystickMap is not null && SelGameConfig != null)
                {
                    if (SelGameConfig.Config.JoyMapping.LeftJoystic.Config == null)
                    {
                        SelGameConfig.Config.JoyMapping.LeftJoystic.Config = new JoyStickConfig(selJoystickMap.Id);
                    }
                    if (SelGameConfig.Config.JoyMapping.RightJoystic.Config == null)
                    {
                        SelGameConfig.Config.JoyMapping.RightJoystic.Config = new JoyStickConfig(1);
                    }
                    SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType = selJoystickMap.Id;
                }
            }
        }

        /// <summary>
        /// Assigning a new list raises only the JoyMapList notification through OnPropertyChanged.
        /// </summary>
        public List<JoystickMap> JoyMapList
        {
            get { return joyMapList; }
            set
            {
                if (object.Equals(joyMapList, value))
                {
                    return;
                }
                joyMapList = value;
                OnPropertyChanged(PropertyChangedArgs.JoyMapList);
            }
        }


        /// <summary>
        /// Live stick position values. Each setter raises its change only when the value differs.
        /// </summary>
        public int LeftJoyY
        {
            get { return leftJoyY; }
            set
            {
                if (leftJoyY == value)
                {
                    return;
                }

                leftJoyY = value;
                base.RaisePropertyChanged(nameof(LeftJoyY));
            }
        }
        public int LeftJoyX
        {
            get { return leftJoyX; }
            set
            {
                if (leftJoyX == value)
                {
                    return;
                }

                leftJoyX = value;
                base.RaisePropertyChanged(nameof(LeftJoyX));
            }
        }

        public int RightJoyY
        {
            get { return rightJoyY; }
            set
            {
                if (rightJoyY == value)
                {
                    return;
                }

                rightJoyY = value;
                base.RaisePropertyChanged(nameof(RightJoyY));
            }
        }
        public int RightJoyX
        {
            get { return rightJoyX; }
            set
            {
                if (rightJoyX == value)
                {
                    return;
                }

                rightJoyX = value;
                base.RaisePropertyChanged(nameof(RightJoyX));
            }
        }

        /// <summary>
        /// The comparison is ordinal, so a value that differs only in letter case counts as a
        /// change.
        /// </summary>
        public string SelectedCurveType
        {
            get
            {
                return _selectedCurveType;
            }
            set
            {
                if (string.Equals(_selectedCurveType, value, StringComparison.Ordinal))
                {
                    return;
                }
                _selectedCurveType = value;
                base.RaisePropertyChanged(nameof(SelectedCurveType));
            }
        }
        /// <summary>
        /// Setting the index writes the curve type into the left-stick config and asks
        /// _configManager, when present, to save SelGameConfig. SelGameConfig must be non-null
        /// here, because it is dereferenced without a check. Index 3 marks a custom curve in the
        /// adjust commands above.
        /// </summary>
        public int SelectedCurveTypeIndex
        {
            get
            {
                return _selectedCurveTypeIndex;
            }
            set
            {
                if (_selectedCurveTypeIndex == value)
                {
                    return;
                }

                _selectedCurveTypeIndex = value;
                OnPropertyChanged(PropertyChangedArgs.DragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);

                base.RaisePropertyChanged(nameof(SelectedCurveTypeIndex));
                // The type is stored after the change notification, so anything handling that
                // notification still sees the old Curve.Type in the config.
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type = _selectedCurveTypeIndex;
                _configManager?.UpdateConfig(SelGameConfig);
            }
        }
    }
}
