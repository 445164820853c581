/*
 * Builds and edits the two-segment response curve for the left and right joysticks of the selected
 * game configuration, and holds the view-model state that draws it. A preset command places the
 * first control point from GamepadRealMaxXYValue and a fixed height, converts both points from UI
 * units back to gamepad units and writes them into the stored curve. It then redraws the three
 * line segments and, for presets, passes the center and edge offsets to UpdatePointByZeroEdge.
 * RefreshLine and refreshLineR turn the control points plus the center, edge and zero values into
 * segment endpoints, flipping y because the canvas measures from the top. The property setters
 * notify the commands that depend on them, and the curve-type and map selectors write straight
 * into SelGameConfig.Config, which must already be loaded when they run.
 */
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Enums;
using TorsaRa.Common;
using TorsaRa.Common.Model;
using LibCommon;
using LibCommon.Model.GamepadConfigBean;
using Microsoft.Win32;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
    {

        /// <summary>
        /// 执行调整曲线
        /// </summary>
        /// <param name="obj"></param>
        private void ExecuteAdjustCurveCommand(object obj)
        {
            // Applies a preset or custom curve to the left stick. obj is the command parameter and
            // must be non-null, because its ToString() picks the branch. current_joy_Max_x is 0
            // here, so each preset places Point1 at half of GamepadRealMaxXYValue, capped at 127:
            // a value of 200 gives 100, while 300 gives 150 and is capped to 127. The presets
            // differ in Point1's height (64, 96 or 32) and in the index they set. A parameter
            // matching no preset sets index 3 and keeps the points the user dragged.
            int current_joy_Max_x = 0;

            int old_point0_x = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X;
            int old_point0_y = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y;

            if (obj.ToString() == "default")
            {
                // The presets clear the center, edge and zero offsets, so the curve starts from
                // the unshifted origin and UpdatePointByZeroEdge later runs with these zeros.
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                // Setting the index also writes Curve.Type and calls UpdateConfig, and this
                // happens before the new points are written into the curve further down.
                SelectedCurveTypeIndex = 0;
                // The cast after multiplying by 0.5 truncates toward zero, so an odd
                // GamepadRealMaxXYValue such as 201 gives 100. The integer division in the classic
                // branch gives the same x for any int.
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                // Draggable points hold UI coordinates, so gamepad values pass through
                // GamepadToUIData before they are assigned.
                Point1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                // Point2 sits at the far end of the curve: 127 in gamepad units on both axes.
                Point2 = new DraggablePointViewModel()
                {
                    X = JoystickDataConvert.GamepadToUIData(127d),
                    Y = JoystickDataConvert.GamepadToUIData(127d)
                };

            }
            else if (obj.ToString() == "classic")
            {
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                int x = (current_joy_Max_x + GamepadRealMaxXYValue) / 2;
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                Point1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                // Point2 uses JoystickDataConvert.GamepadMaxValue on both axes.
                Point2 = new DraggablePointViewModel()
                {
                    X = JoystickDataConvert.GamepadToUIData(JoystickDataConvert.GamepadMaxValue),
                    Y = JoystickDataConvert.GamepadToUIData(JoystickDataConvert.GamepadMaxValue)
                };
            }
            else if (obj.ToString() == "fast")
            {
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                // A height of 96 places Point1 higher than the 64 used by the default and classic
                // presets.
                int y = 96;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                SelectedCurveTypeIndex = 1;
                Point1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                // Point2 is given directly in UI units (235, 235) rather than through
                // GamepadToUIData.
                Point2 = new DraggablePointViewModel() { X = 235, Y = 235 };
            }
            else if (obj.ToString() == "delay")
            {
                SelectedCurveTypeIndex = 2;
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                // A height of 32 places Point1 lower than the 64 used by the default and classic
                // presets.
                int y = 32;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenter = 0;
                JoyEdge = 0;
                ZeroValueL = 0;
                Point1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                Point2 = new DraggablePointViewModel() { X = 235, Y = 235 };
            }
            else
            {
                //自定义
                SelectedCurveTypeIndex = 3;
            }
            // Whatever branch ran, the current Point1 and Point2 are converted back to gamepad
            // units and stored as the curve's two control points. The (int) cast drops any
            // fraction of the UI coordinate first, so 117.8 is read as 117.
            var p0_X = JoystickDataConvert.UIToGamepadData((int)Point1.X);
            var p0_Y = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
            var p1_X = JoystickDataConvert.UIToGamepadData((int)Point2.X);
            var p1_Y = JoystickDataConvert.UIToGamepadData((int)Point2.Y);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X = p0_X;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y = p0_Y;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X = p1_X;
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y = p1_Y;
            // The segments are redrawn from the new points before the offsets are reapplied.
            RefreshLine();
            // Custom curves (index 3) skip UpdatePointByZeroEdge, so the dragged points stay where
            // they are. Presets pass the left center and edge to it.
            if (SelectedCurveTypeIndex != 3)
            {
                UpdatePointByZeroEdge(isLeft: true, JoyCenter, JoyEdge);
            }

        }
        /// <summary>
        /// Returns, as an int, the y of the straight line through a and b at x. With slope k, the
        /// intercept is d = a.Y - a.X*k. For example, if k is 2 and a is (10, 30), then d is 10 and
        /// x = 15 gives 40. A slope of positive infinity returns a.Y. Convert.ToInt32 rounds to the
        /// nearest integer and sends halves to the even value, so 40.5 gives 40.
        /// </summary>
        int GetY(int x, Point a, Point b)
        {
            double k = CalculateSlope(a, b);
            if (double.IsPositiveInfinity(k)) return (int)a.Y;
            double d = a.Y - a.X * k;
            return Convert.ToInt32(k * x + d);
        }

        /// <summary>
        /// Delegates to JoystickDataConvert, so GetY and the shared converter use the same slope.
        /// </summary>
        private double CalculateSlope(Point a, Point b) => JoystickDataConvert.CalculateSlope(a, b);

        /// <summary>
        /// Fills curve.Points for one stick. isLeft selects either the left center, edge and points
        /// or their right-stick counterparts, and GetY is passed so the converter can evaluate y on
        /// a segment.
        /// </summary>
        private void CalculateCurvePoints(JoyStickCurve curve, bool isLeft)
            => JoystickDataConvert.CalculateCurvePoints(curve.Points, isLeft ? _joyCenter : _joyCenterR, isLeft ? _joyEdge : _joyEdgeR,
                isLeft ? Point1 : RPoint1, isLeft ? Point2 : RPoint2, GetY);

        /// <summary>
        /// The command is created on first access and cached in _AdjustRightCurveCommand, so every
        /// binding gets the same instance.
        /// </summary>
        public DelegateCommand<object> AdjustRightCurveCommand => _AdjustRightCurveCommand ?? (_AdjustRightCurveCommand = new DelegateCommand<object>(ExecuteAdjustRightCurveCommand));

        private void ExecuteAdjustRightCurveCommand(object obj)
        {



            // Right-stick counterpart of ExecuteAdjustCurveCommand, with the same preset heights
            // and x placement but using RPoint1/RPoint2, JoyCenterR, JoyEdgeR, ZeroValueR and
            // SelectedRightCurveTypeIndex. Every right preset places RPoint2 directly at UI (235,
            // 235). The finished configuration is also copied to App.SelGameConfig.Config.
            int current_joy_Max_x = 0;

            int old_point0_x = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X;
            int old_point0_y = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y;

            if (obj.ToString() == "default")
            {
                // Setting the right index writes RightJoystic.Curve.Type and calls UpdateConfig
                // before the points below reach the curve.
                SelectedRightCurveTypeIndex = 0;
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                RPoint1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                RPoint2 = new DraggablePointViewModel() { X = 235, Y = 235 };

            }
            else if (obj.ToString() == "classic")
            {
                // The right-stick presets cap x and y at 127, the same as on the left stick.
                int x = (current_joy_Max_x + GamepadRealMaxXYValue) / 2;
                int y = 64;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                RPoint1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                RPoint2 = new DraggablePointViewModel() { X = 235, Y = 235 };
            }
            else if (obj.ToString() == "fast")
            {
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                int y = 96;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                SelectedRightCurveTypeIndex = 1;
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                RPoint1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                RPoint2 = new DraggablePointViewModel() { X = 235, Y = 235 };
            }
            else if (obj.ToString() == "delay")
            {
                int x = (int)((current_joy_Max_x + GamepadRealMaxXYValue) * 0.5);
                int y = 32;
                x = Math.Min(x, 127);
                y = Math.Min(y, 127);
                JoyCenterR = 0;
                JoyEdgeR = 0;
                ZeroValueR = 0;
                SelectedRightCurveTypeIndex = 2;
                RPoint1 = new DraggablePointViewModel() { X = JoystickDataConvert.GamepadToUIData(x), Y = JoystickDataConvert.GamepadToUIData(y) };
                RPoint2 = new DraggablePointViewModel() { X = 235, Y = 235 };
            }
            else
            {
                SelectedRightCurveTypeIndex = 3;
            }
            // The (int) cast truncates each UI coordinate before conversion, so the stored gamepad
            // values come from whole UI units.
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);
            // Shares the edited configuration object with App.SelGameConfig, so code reading the
            // application-wide selection sees the new curve.
            App.SelGameConfig.Config = SelGameConfig.Config;
            refreshLineR();
            // Index 3 (custom) leaves RPoint1/RPoint2 where the user dragged them. The presets
            // pass the right center and edge to UpdatePointByZeroEdge.
            if (SelectedRightCurveTypeIndex != 3) UpdatePointByZeroEdge(isLeft: false, JoyCenterR, JoyEdgeR);
        }


        /// <summary>
        /// Rebuilds the three left-stick segments. Line1 runs from the start point to Point1, Line2
        /// from Point1 to Point2, and Line3 from Point2 to the end point. Point coordinates are
        /// offset by PointHalf, and every y passes through convertBottom2Top because the points are
        /// measured from the bottom while the canvas measures from the top.
        /// </summary>
        private void RefreshLine()
        {

            // Line1's end and Line2's start both use Point1 shifted by PointHalf, so the adjoining
            // segments meet.
            Line1.X2 = Point1.X + PointHalf;
            Line1.Y2 = convertBottom2Top(Point1.Y + PointHalf);
            Line2.X1 = Point1.X + PointHalf;
            Line2.Y1 = convertBottom2Top(Point1.Y + PointHalf);
            // Line2's end and Line3's start share Point2's shifted position in the same way.
            Line2.X2 = Point2.X + PointHalf;
            Line2.Y2 = convertBottom2Top(Point2.Y + PointHalf);
            Line3.X1 = Point2.X + PointHalf;
            Line3.Y1 = convertBottom2Top(Point2.Y + PointHalf);
            Line3.X2 = MaxUIValue - JoystickDataConvert.ShowDataToUiData((double)Math.Max(_joyEdge, 0));
            Line3.Y2 = convertBottom2Top(MaxUIValue);
            // A positive center moves the start point right, and a negative one moves it up by its
            // magnitude instead. With _joyCenter = 10, hcenter is 10 and vcenter is 0; with -10,
            // hcenter is 0 and vcenter is 10.
            var hcenter = _joyCenter > 0 ? _joyCenter : 0;
            var vcenter = _joyCenter >= 0 ? 0 : Math.Abs(_joyCenter);
            // A positive edge pulls the end point left from 100, and a negative one lowers it from
            // 100. With _joyEdge = 20, hedge is 80 and vedge is 100; with -20, hedge is 100 and
            // vedge is 80.
            var hedge = _joyEdge >= 0 ? 100 - _joyEdge : 100;
            var vedge = _joyEdge >= 0 ? 100 : 100 - Math.Abs(_joyEdge);

            // The V31 layout places the start from the center offset. Otherwise the zero value is
            // read as a percentage of a 250-unit width, so 10 gives 25.
            if (IsShowV31VersionJoystickConfig)
            {
                Line1.X1 = JoystickDataConvert.ShowDataToUiData((double)hcenter);
            }
            else
            {
                Line1.X1 = _zeroValueL * 250 / 100;
            }
            // vcenter, hedge and vedge are on a 0 to 100 scale and go through ShowDataToUiData
            // before the vertical flip.
            Line1.Y1 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData((double)vcenter));
            // These two assignments give Line3 its final end point from hedge and vedge.
            Line3.X2 = JoystickDataConvert.ShowDataToUiData((double)hedge);
            Line3.Y2 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData((double)vedge));
        }
        /// <summary>
        /// Right-stick copy of RefreshLine. It draws RLine1 to RLine3 from RPoint1, RPoint2,
        /// _joyCenterR, _joyEdgeR and _zeroValueR using the same offsets, scaling and flip.
        /// </summary>
        void refreshLineR()
        {
            RLine1.X2 = RPoint1.X + PointHalf;
            RLine1.Y2 = convertBottom2Top(RPoint1.Y + PointHalf);
            RLine2.X1 = RPoint1.X + PointHalf;
            RLine2.Y1 = convertBottom2Top(RPoint1.Y + PointHalf);
            RLine2.X2 = RPoint2.X + PointHalf;
            RLine2.Y2 = convertBottom2Top(RPoint2.Y + PointHalf);
            RLine3.X1 = RPoint2.X + PointHalf;
            RLine3.Y1 = convertBottom2Top(RPoint2.Y + PointHalf);
            RLine3.X2 = MaxUIValue - JoystickDataConvert.ShowDataToUiData((double)Math.Max(_joyEdgeR, 0));
            RLine3.Y2 = convertBottom2Top(MaxUIValue);
            var hcenter = _joyCenterR > 0 ? _joyCenterR : 0;
            var vcenter = _joyCenterR >= 0 ? 0 : Math.Abs(_joyCenterR);
            var hedge = _joyEdgeR >= 0 ? 100 - _joyEdgeR : 100;
            var vedge = _joyEdgeR >= 0 ? 100 : 100 - Math.Abs(_joyEdgeR);
            if (IsShowV31VersionJoystickConfig)
            {
                RLine1.X1 = JoystickDataConvert.ShowDataToUiData((double)hcenter);
            }
            else
            {
                RLine1.X1 = _zeroValueR * 250 / 100;
            }
            RLine1.Y1 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData((double)vcenter));
            RLine3.X2 = JoystickDataConvert.ShowDataToUiData((double)hedge);
            RLine3.Y2 = convertBottom2Top(JoystickDataConvert.ShowDataToUiData((double)vedge));

        }
        /// <summary>
        /// Flips a y measured from the bottom into canvas coordinates measured from the top: a
        /// point 50 units above the bottom lands 50 units short of MaxUIValue.
        /// </summary>
        private double convertBottom2Top(double bottom)
        {
            return MaxUIValue - bottom;
        }

        /// <summary>
        /// First control point of the left curve, in UI units. When object.Equals reports the same
        /// value, the setter returns without notifying. Otherwise it raises notifications for the
        /// listed commands, AddCommand among them, and then for Point1 itself. Changing X or Y on
        /// the existing instance does not run this setter, so these notifications fire only when a
        /// new instance is assigned, as the preset commands do.
        /// </summary>
        public DraggablePointViewModel Point1
        {
            get { return point1; }
            set
            {
                if (object.Equals(point1, value))
                    return;

                point1 = value;
                OnPropertyChanged(PropertyChangedArgs.AddCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Second control point. It follows the same notification pattern as Point1, except that
        /// AddCommand is not raised.
        /// </summary>
        public DraggablePointViewModel Point2
        {
            get { return point2; }
            set
            {
                if (object.Equals(point2, value))
                    return;
                point2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Segment from Point2 to the end point. Only reassigning the LineViewModel raises these
        /// notifications. RefreshLine edits X1..Y2 on the existing instance and never passes
        /// through this setter.
        /// </summary>
        public LineViewModel Line3
        {
            get { return line3; }
            set
            {
                if (object.Equals(line3, value))
                    return;
                line3 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Middle segment. Unlike Line1 and Line3, it does not raise
        /// PointSliderDragCompletedCommand.
        /// </summary>
        public LineViewModel Line2
        {
            get { return line2; }
            set
            {
                if (object.Equals(line2, value))
                    return;
                line2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Segment from the start point to Point1, notified the same way as Line3 apart from
        /// DragDeltaRightPoint2Command.
        /// </summary>
        public LineViewModel Line1
        {
            get { return line1; }
            set
            {
                if (object.Equals(line1, value))
                    return;
                line1 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Displayed left edge value. Assigning an unchanged int sends no notifications.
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
                RaisePropertyChanged();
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
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// First control point of the right curve. It mirrors Point1 but raises the right-stick
        /// drag commands instead of the left ones.
        /// </summary>
        public DraggablePointViewModel RPoint1
        {
            get { return rpoint1; }
            set
            {
                if (object.Equals(rpoint1, value))
                    return;
                rpoint1 = value;
                OnPropertyChanged(PropertyChangedArgs.AddCommand);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Second control point of the right curve. It raises RPoint1's notifications minus
        /// AddCommand.
        /// </summary>
        public DraggablePointViewModel RPoint2
        {
            get { return rpoint2; }
            set
            {
                if (object.Equals(rpoint2, value))
                    return;
                rpoint2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The right-stick segments mirror Line1 to Line3. refreshLineR changes their coordinates
        /// in place without reassigning them, so these setters do not fire during a redraw.
        /// </summary>
        public LineViewModel RLine1
        {
            get { return rLine1; }
            set
            {
                if (object.Equals(rLine1, value))
                    return;
                rLine1 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Like Line2, this skips PointSliderDragCompletedCommand.
        /// </summary>
        public LineViewModel RLine2
        {
            get { return rLine2; }
            set
            {
                if (object.Equals(rLine2, value))
                    return;
                rLine2 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        public LineViewModel RLine3
        {
            get { return rLine3; }
            set
            {
                if (object.Equals(rLine3, value))
                    return;
                rLine3 = value;
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint1Command);
                OnPropertyChanged(PropertyChangedArgs.DragDeltaRightPoint2Command);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                OnPropertyChanged(PropertyChangedArgs.PointSliderDragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.JoyZoneEdgeCompletedCmd);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Selected mapping for the right stick. When a map and SelGameConfig are both present, a
        /// missing right config is created from the map's Id and a missing left config is created
        /// with 0. The right MapType is then set to the map's Id, and the whole config is copied to
        /// App.SelGameConfig if that exists. SelGameConfig.Config is dereferenced without a check,
        /// so it must already be loaded.
        /// </summary>
        public JoystickMap SelRightJoystickMap
        {
            get { return selRightJoystickMap; }
            set
            {
                if (object.Equals(selRightJoystickMap, value))
                    return;
                selRightJoystickMap = value;
                RaisePropertyChanged();
                if (SelRightJoystickMap != null && SelGameConfig != null)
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
        /// <summary>
        /// Left-stick counterpart of SelRightJoystickMap. It creates any missing config (the left
        /// one from the map's Id, the right one with 1) and sets the left MapType, but does not
        /// copy the config to App.SelGameConfig.
        /// </summary>
        public JoystickMap SelJoystickMap
        {
            get { return selJoystickMap; }
            set
            {
                if (object.Equals(selJoystickMap, value))
                    return;
                selJoystickMap = value;
                RaisePropertyChanged();
                if (selJoystickMap != null && SelGameConfig != null)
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
        /// Options for the map selectors. Its change notification goes out under
        /// PropertyChangedArgs.JoyMapList rather than through RaisePropertyChanged.
        /// </summary>
        public List<JoystickMap> JoyMapList
        {
            get { return joyMapList; }
            set
            {
                if (object.Equals(joyMapList, value))
                    return;
                joyMapList = value;
                OnPropertyChanged(PropertyChangedArgs.JoyMapList);
            }

        }
        /// <summary>
        /// Live stick positions. Each setter notifies only when the int actually changes.
        /// </summary>
        public int LeftJoyY
        {
            get
            {
                return leftJoyY;
            }
            set
            {
                if (leftJoyY == value) return;
                leftJoyY = value;
                RaisePropertyChanged();
            }
        }
        public int LeftJoyX
        {
            get
            {
                return leftJoyX;
            }
            set
            {
                if (leftJoyX == value) return;
                leftJoyX = value;
                RaisePropertyChanged();
            }
        }

        public int RightJoyY
        {
            get
            {
                return rightJoyY;
            }
            set
            {
                if (rightJoyY == value) return;
                rightJoyY = value;
                RaisePropertyChanged();
            }
        }
        public int RightJoyX
        {
            get
            {
                return rightJoyX;
            }
            set
            {
                if (rightJoyX == value) return;
                rightJoyX = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 左摇杆当前选中的
        /// </summary>
        public string SelectedCurveType
        {
            get { return _selectedCurveType; }
            set
            {
                // Compared ordinally, so a value that differs only in case still counts as a
                // change.
                if (String.Equals(_selectedCurveType, value, StringComparison.Ordinal)) return;
                _selectedCurveType = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// 左摇杆当前选中的
        /// </summary>
        public int SelectedCurveTypeIndex
        {
            get { return _selectedCurveTypeIndex; }
            set
            {
                if (_selectedCurveTypeIndex == value) return;
                _selectedCurveTypeIndex = value;
                OnPropertyChanged(PropertyChangedArgs.DragCompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustCurveCommand);
                RaisePropertyChanged();
                // After notifying, the index is written to LeftJoystic.Curve.Type and saved
                // through _configManager when one is present, so SelGameConfig must be non-null
                // here. ExecuteAdjustCurveCommand uses 0 for default, 1 for fast, 2 for delay and
                // 3 for custom.
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type = _selectedCurveTypeIndex;
                _configManager?.UpdateConfig(SelGameConfig);
            }
        }
        /// <summary>
        /// 右摇杆当前选中的
        /// </summary>
        public int SelectedRightCurveTypeIndex
        {
            get { return _selectedRightCurveTypeIndex; }
            set
            {
                if (_selectedRightCurveTypeIndex == value) return;
                _selectedRightCurveTypeIndex = value;
                OnPropertyChanged(PropertyChangedArgs.DragRightPoint2CompletedCommand);
                OnPropertyChanged(PropertyChangedArgs.AdjustRightCurveCommand);
                RaisePropertyChanged();
                // Applies the same persistence to the right stick's Curve.Type, using the
                // right-stick index mapping from ExecuteAdjustRightCurveCommand.
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type = _selectedRightCurveTypeIndex;
                _configManager?.UpdateConfig(SelGameConfig);
            }
        }
        public string JoystickBgPic
        {
            get { return joystickBgPic; }
            set
            {
                // Ordinal comparison skips the notification when the same path string is set
                // again.
                if (String.Equals(joystickBgPic, value, StringComparison.Ordinal)) return;
                joystickBgPic = value;
                RaisePropertyChanged();
            }
        }
    }
}
