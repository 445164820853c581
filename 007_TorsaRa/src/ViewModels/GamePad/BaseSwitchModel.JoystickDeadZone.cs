/*
 * Handles the joystick dead-zone sliders, the two-point response curve shown for each stick, and
 * the option lists and key-setting commands for joystick and motion mapping. The ZeroValueL and
 * ZeroValueR setters write the new center value into SelGameConfig. UpdatePointByZeroEdge then
 * rescales the stored curve points with CalculateNewPoints, converts them to UI coordinates, and
 * clamps them in UpdateLeftJoystickPoints or UpdateRightJoystickPoints before the curve is
 * recalculated. The drag-completed commands recalculate curves, copy the UI points back into the
 * curve on supported devices, and save through _configManager. SelGameConfig, the
 * Point1/Point2/RPoint1/RPoint2 pairs and the _joyEdge/_joyEdgeR fields are the state these steps
 * share.
 */
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using static TorsaRa.Common.DataManager.UniqueData;
using TorsaRa.Common.DataManager;
using System.Net.Sockets;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Model.UI;
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using static System.Windows.Forms.DataFormats;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using TorsaRa.Common.Lib;

namespace TorsaRa.ViewModels.GamePad;
public partial class BaseSwitchModel
{
    /// <summary>
    /// Selected curve type for the right stick. The index itself is stored as Curve.Type and saved
    /// straight away if a config manager exists, so each position in the list must equal the type
    /// value the config uses.
    /// </summary>
    public int SelectedRightCurveTypeIndex
    {
        get { return _selectedRightCurveTypeIndex; }
        set
        {
            if (_selectedRightCurveTypeIndex != value)
            {
                _selectedRightCurveTypeIndex = value;
                // Raises change notifications for the two right-curve commands so their bindings
                // re-read them whenever the curve type changes.
                OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                RaisePropertyChanged();
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type = _selectedRightCurveTypeIndex;
                _configManager?.UpdateConfig(SelGameConfig);
            }
        }
    }
    /// <summary>
    /// Path of the background image for the joystick page. It is reassigned by IsShowLeft and
    /// IsShowRight, and notification fires only when the string actually changes.
    /// </summary>
    public string JoystickBgPic
    {
        get { return joystickBgPic; }
        set
        {
            if (!string.Equals(joystickBgPic, value))
            {
                joystickBgPic = value;
                RaisePropertyChanged();
            }
        }
    }
    /// <summary>
    /// Left stick center dead zone, in show units. A new value is accepted only if its integer part
    /// is no greater than Point1.X converted to gamepad units and capped at 100.
    /// </summary>
    public double ZeroValueL
    {
        get => _zeroValueL;
        set
        {
            if (_zeroValueL != value)
            {
                // Example: if Point1.X converts to 30, setting 35 returns with no change and no
                // notification. Setting 30.7 is accepted because (int)30.7 is 30. The dead zone
                // therefore cannot pass the first curve point.
                int max0 = JoystickDataConvert.UIToGamepadData((int)Point1.X);
                max0 = Math.Min(100, max0);
                if ((int)value > max0)
                    return;
                _zeroValueL = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                // Writes Curve.Zero in gamepad units but does not save the config. Saving happens
                // in the drag-completed commands, which call UpdateConfig.
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                RaisePropertyChanged();
                //滑块值变化时　该变曲线图片对应的数值
                UpdatePointByZeroEdge(true,(int)_zeroValueL,_joyEdge);
            }
        }
    }


    /// <summary>
    /// Inline form of the mapping UpdatePointByZeroEdge performs. Positive center or edge values
    /// compress the X range of both curve points, negative values compress the Y range, and the
    /// results are clamped into the UI point pair for the chosen stick before the curve is
    /// recalculated.
    /// </summary>
    private void UpdatePointByZeroEdgeOLD(bool isLeft, int zeroCenter, int zeroEdge)
    {
        if (SelGameConfig == null || SelGameConfig.Config == null)
        {
            return;
        }
        JoyStickCurve curve;
        if (isLeft)
        {
            curve = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve;
        }
        else
        {
            curve = SelGameConfig.Config.JoyMapping.RightJoystic.Curve;
        }
        // Stored X coordinates are converted to show units and divided by 100, which treats them
        // as fractions of a 0–100 range.
        int point0_X = JoystickDataConvert.GamepadToShowData(curve.Point0_X);
        float realPoint0X = (float)point0_X / 100;
        int point1_X = JoystickDataConvert.GamepadToShowData(curve.Point1_X);
        float realPoint1X = (float)point1_X / 100;

        int realValuePoint0X = point0_X;
        int realValuePoint1X = point1_X;
        if (zeroCenter > 0 || zeroEdge > 0)
        {
            // Example: with zeroCenter 10, zeroEdge 20 and point0_X 50, the result is 10 + 0.5 *
            // (100 - 20 - 10) = 45. The int cast truncates any remaining fraction.
            realValuePoint0X = (int)((zeroCenter > 0 ? zeroCenter : 0) + realPoint0X * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
            realValuePoint1X = (int)((zeroCenter > 0 ? zeroCenter : 0) + realPoint1X * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
        }

        int point0_Y = JoystickDataConvert.GamepadToShowData(curve.Point0_Y);
        float realPoint0Y = (float)point0_Y / 100;
        int realValuePoint0Y = point0_Y;
        int point1_Y = JoystickDataConvert.GamepadToShowData(curve.Point1_Y);
        float realPoint1Y = (float)point1_Y / 100;

        int realValuePoint1Y = point1_Y;
        // Negative center or edge values move the Y coordinates instead, using their absolute
        // values in the same formula.
        if (zeroCenter < 0 || zeroEdge < 0)
        {
            realValuePoint0Y = (int)((zeroCenter < 0 ? Math.Abs(zeroCenter) : 0) + realPoint0Y * (100 - (zeroEdge < 0 ? Math.Abs(zeroEdge) : 0) - (zeroCenter < 0 ? Math.Abs(zeroCenter) : 0)));
            realValuePoint1Y = (int)((zeroCenter < 0 ? Math.Abs(zeroCenter) : 0) + realPoint1Y * (100 - (zeroEdge < 0 ? Math.Abs(zeroEdge) : 0) - (zeroCenter < 0 ? Math.Abs(zeroCenter) : 0)));
        }

        int realValueZCenter = zeroCenter > 0 ? zeroCenter : 0;
        int realValueFZCenter = zeroCenter >= 0 ? 0 : Math.Abs(zeroCenter);

        int realValueZEdge = zeroEdge >= 0 ? 100 - zeroEdge : 100;
        int realValueFZEdge = zeroEdge >= 0 ? 100 : 100 - Math.Abs(zeroEdge);

        if (isLeft)
        {
            ShowJoyEdgeL = JoystickDataConvert.ShowDataToUiData(_joyEdge, false);
            // maxX keeps Point2 out of the edge band. When ShowJoyEdgeL is negative, Math.Min
            // leaves maxX at RealMaxXYValue.
            int maxX = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeL);
            int showZeroCenter = JoystickDataConvert.ShowDataToUiData(_joyCenter, false);
            
            Point1.X = Math.Max(MinXYValue, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint0X), RealMaxXYValue));
            Point1.Y = Math.Max(MinXYValue, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint0Y), RealMaxXYValue));
            Point2.X = Math.Max(Point1.X, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint1X), RealMaxXYValue));
            Point2.Y = Math.Max(Point1.Y, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint1Y), RealMaxXYValue));

            // The edge clamp runs after the lower bound, so Point2.X can end up below Point1.X.
            // The next check then pulls Point1.X back down to match it.
            if (Point2.X > maxX)
            {
                Point2.X = maxX;
            }

            if (Point1.X > Point2.X)
            {
                Point1.X = Point2.X;
            }

            RefreshLine();
        }
        else
        {
            ShowJoyEdgeR = JoystickDataConvert.ShowDataToUiData(_joyEdgeR, false);
            int maxX = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeR);
            int showZeroCenter = JoystickDataConvert.ShowDataToUiData(_joyCenterR, false);
            RPoint1.X = Math.Max(MinXYValue, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint0X), RealMaxXYValue));
            RPoint1.Y = Math.Max(MinXYValue, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint0Y), RealMaxXYValue));
            RPoint2.X = Math.Max(RPoint1.X, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint1X), RealMaxXYValue));
            RPoint2.Y = Math.Max(RPoint1.Y, Math.Min(JoystickDataConvert.ShowDataToUiData(realValuePoint1Y), RealMaxXYValue));

            if (RPoint2.X > maxX)
            {
                RPoint2.X = maxX;
            }

            if (RPoint1.X > RPoint2.X)
            {
                RPoint1.X = RPoint2.X;
            }

            refreshLineR();
        }
        CalculateCurvePoints(curve, isLeft);
    }

    /// <summary>
    /// Remaps the stored curve points of one stick for new center and edge values, places them on
    /// screen, then recalculates the curve from the config curve. It does nothing when there is no
    /// selected config.
    /// </summary>
    private void UpdatePointByZeroEdge(bool isLeft, int zeroCenter, int zeroEdge) {

        if (SelGameConfig?.Config == null)
        {
            return;
        }

        var curve = isLeft
            ? SelGameConfig.Config.JoyMapping.LeftJoystic.Curve
            : SelGameConfig.Config.JoyMapping.RightJoystic.Curve;

        var (realValuePoint0X, realValuePoint1X) = CalculateNewPoints(
            JoystickDataConvert.GamepadToShowData(curve.Point0_X),
            JoystickDataConvert.GamepadToShowData(curve.Point1_X),
            zeroCenter,
            zeroEdge);

        // The Y axis gets the negated values. Because CalculateNewPoints uses only positive parts,
        // negative inputs compress Y and positive inputs leave Y as it is. Example: zeroCenter
        // -10, zeroEdge 0 and Y 50 give 10 + 0.5 * 90 = 55, while X becomes 0 + 0.5 * 100 = 50,
        // unchanged.
        var (realValuePoint0Y, realValuePoint1Y) = CalculateNewPoints(
            JoystickDataConvert.GamepadToShowData(curve.Point0_Y),
            JoystickDataConvert.GamepadToShowData(curve.Point1_Y),
            -zeroCenter,
            -zeroEdge);

        UpdateJoystickPoints(isLeft, realValuePoint0X, realValuePoint0Y, realValuePoint1X, realValuePoint1Y, zeroCenter, zeroEdge);

        // Runs after the UI points are set, so the curve is recalculated with the new point
        // positions in place.
        CalculateCurvePoints(curve, isLeft);
    }

    /// <summary>
    /// Maps two 0–100 coordinates linearly into the range [center, 100 - edge], counting negative
    /// center or edge values as 0, and truncates the result to int. Example: center 10, edge 20 and
    /// point 100 give 10 + 1.0 * 70 = 80, which is 100 - edge. A point at 0 gives 10, the center.
    /// </summary>
    private (int, int) CalculateNewPoints(int point0, int point1, int zeroCenter, int zeroEdge) {
        float realPoint0 = (float)point0 / 100;
        float realPoint1 = (float)point1 / 100;

        int realValuePoint0 = point0;
        int realValuePoint1 = point1;

        // When both values are zero the inputs are returned unchanged. Otherwise the formula
        // always runs, even if only the ignored negative parts are nonzero.
        if (zeroCenter != 0 || zeroEdge != 0) {
            realValuePoint0 = (int)((zeroCenter > 0 ? zeroCenter : 0) + realPoint0 * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
            realValuePoint1 = (int)((zeroCenter > 0 ? zeroCenter : 0) + realPoint1 * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
        }

        return (realValuePoint0, realValuePoint1);
    }

    /// <summary>
    /// Routes to the left or right point pair. The two paths differ only in which fields and
    /// refresh method they use.
    /// </summary>
    private void UpdateJoystickPoints(bool isLeft, int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge) {
        if (isLeft) {
            UpdateLeftJoystickPoints(point0X, point0Y, point1X, point1Y, zeroCenter, zeroEdge);
        } else {
            UpdateRightJoystickPoints(point0X, point0Y, point1X, point1Y, zeroCenter, zeroEdge);
        }
    }

    /// <summary>
    /// Converts show-unit points to UI units and clamps them. Point1 stays within [MinXYValue,
    /// RealMaxXYValue], Point2.X within [Point1.X, maxX] and Point2.Y within [Point1.Y,
    /// RealMaxXYValue], so the second point never sits below or left of the first.
    /// </summary>
    private void UpdateLeftJoystickPoints(int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge) {
        // The edge comes from the _joyEdge field, not from the zeroEdge argument, so callers must
        // update that field first for a new edge to take effect.
        ShowJoyEdgeL = JoystickDataConvert.ShowDataToUiData(_joyEdge, false);
        int maxX = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeL);
        int showZeroCenter = JoystickDataConvert.ShowDataToUiData(zeroCenter, false);

        Point1.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0X), MinXYValue, RealMaxXYValue);
        Point1.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0Y), MinXYValue, RealMaxXYValue);
        // If maxX falls below Point1.X, ClampToRange returns its minimum, so Point2.X equals
        // Point1.X rather than maxX.
        Point2.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1X), (int)Point1.X, maxX);
        Point2.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1Y), (int)Point1.Y, RealMaxXYValue);

        if (Point1.X > Point2.X) {
            Point1.X = Point2.X;
        }

        // Called last, so the line is drawn from the final clamped points.
        RefreshLine();
    }

    /// <summary>
    /// Mirror of the left-stick version, using _joyEdgeR, RPoint1, RPoint2 and refreshLineR.
    /// </summary>
    private void UpdateRightJoystickPoints(int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge) {
        ShowJoyEdgeR = JoystickDataConvert.ShowDataToUiData(_joyEdgeR, false);
        int maxX = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeR);
        int showZeroCenter = JoystickDataConvert.ShowDataToUiData(zeroCenter, false);

        RPoint1.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0X), MinXYValue, RealMaxXYValue);
        RPoint1.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0Y), MinXYValue, RealMaxXYValue);
        RPoint2.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1X), (int)RPoint1.X, maxX);
        RPoint2.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1Y), (int)RPoint1.Y, RealMaxXYValue);

        if (RPoint1.X > RPoint2.X) {
            RPoint1.X = RPoint2.X;
        }

        refreshLineR();
    }

    /// <summary>
    /// The minimum wins when min exceeds max. Example: ClampToRange(5, 10, 8) is Max(10, Min(5,
    /// 8)), which is 10.
    /// </summary>
    private int ClampToRange(int value, int min, int max) {
        return Math.Max(min, Math.Min(value, max));
    }

    /// <summary>
    /// Right stick center dead zone. Any changed value is stored and written to Curve.Zero without
    /// a bound check against RPoint1, then the right curve points are remapped with _joyEdgeR.
    /// </summary>
    public double ZeroValueR
    {
        get => _zeroValueR;
        set
        {
            if (_zeroValueR != value)
            {
                _zeroValueR = value;
                OnPropertyChanged(nameof(SubCommand));
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                OnPropertyChanged(nameof(AdjustCurveCommand));
                OnPropertyChanged(nameof(AdjustRightCurveCommand));
                OnPropertyChanged(nameof(JoyZoneEdgeCompletedCmd));
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                RaisePropertyChanged();

                //滑块值变化时　该变曲线图片对应的数值
                UpdatePointByZeroEdge(false, (int)_zeroValueR, _joyEdgeR);
            }
        }
    }


    /// <summary>
    /// Setting this to true swaps the background to the left-stick image from the selected device's
    /// resource folder. Setting it to false leaves the image as it is.
    /// </summary>
    public bool IsShowLeft
    {
        get
        {
            return _isShowLeft;
        }
        set
        {
            if (_isShowLeft != value)
            {
                _isShowLeft = value;
                if (_isShowLeft)
                    JoystickBgPic = $"/Assets/Resources/product/{UniqueData.SelFDGDeviceInfo.ResName}/joystick_bg.jpg";
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Setting this to true swaps the background to the right-stick image. The image always follows
    /// the side most recently switched on.
    /// </summary>
    public bool IsShowRight
    {
        get
        {
            return _isShowRight;
        }
        set
        {
            if (_isShowRight != value)
            {
                _isShowRight = value;
                if (_isShowRight)
                    JoystickBgPic = $"/Assets/Resources/product/{UniqueData.SelFDGDeviceInfo.ResName}/joystick_bg_r.jpg";
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// The command is created on first access and reused after that.
    /// </summary>
    public DelegateCommand<string> GoJoyNav
    {
        get => _GoJoyNav = _GoJoyNav ?? new DelegateCommand<string>(ExecuteGoJoyNav);
    }

    /// <summary>
    /// "0" shows the left stick. Any other value, null included, shows the right stick.
    /// </summary>
    private void ExecuteGoJoyNav(string param)
    {
        if (param == "0")
        {
            IsShowLeft = true;
            IsShowRight = false;
        }
        else
        {
            IsShowLeft = false;
            IsShowRight = true;
        }
    }

    /// <summary>
    /// Created lazily once, like the other commands in this class.
    /// </summary>
    public DelegateCommand<string> SliderDragCompletedCommand
    {
        get => _SliderDragCompletedCommand = _SliderDragCompletedCommand ?? new DelegateCommand<string>(ExecuteSliderDragCompletedCommand);
    }

    /// <summary>
    /// 滑块移动结束
    /// </summary>
    /// <param name="param"></param>
    private void ExecuteSliderDragCompletedCommand(string param)
    {
        // Both curves are recalculated whatever the parameter is, then the config is saved and the
        // tooltip hidden.
        CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
        CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
        _configManager?.UpdateConfig(SelGameConfig);
        IsToolTipVisible = false;
    }

    public DelegateCommand<string> PointSliderDragCompletedCommand
    {
        get => _PointSliderDragCompletedCommand = _PointSliderDragCompletedCommand ?? new DelegateCommand<string>(ExecutePointSliderDragCompletedCommand);
    }

    /// <summary>
    /// 摇杆曲线两个点　滑块移动结束
    /// </summary>
    /// <param name="param"></param>
    private void ExecutePointSliderDragCompletedCommand(string param)
    {
        // Curve points are copied back from the UI only for devices that support the V31 config.
        // On other devices this only saves and hides the tooltip.
        if (GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo))
        {
            // Only "ZeroValueR" selects the right stick. Every other value, null included, selects
            // the left stick.
            JoyStickCurve curve = param == "ZeroValueR" ? SelGameConfig.Config.JoyMapping.RightJoystic.Curve : SelGameConfig.Config.JoyMapping.LeftJoystic.Curve;
            if (param == "ZeroValueR")
            {
                // The curve is recalculated first and its two points are then overwritten from the
                // UI positions, converted to gamepad units.
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
                curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
                curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
                curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
                curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);
            }
            else
            {
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
                curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)Point1.X);
                curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
                curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)Point2.X);
                curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)Point2.Y);
            }
        }
        _configManager?.UpdateConfig(SelGameConfig);
        IsToolTipVisible = false;
    }

    /// <summary>
    /// Both drag-completed handlers reset this to false when a drag ends.
    /// </summary>
    public bool IsToolTipVisible
    {
        get => _isToolTipVisible;
        set
        {
            if (_isToolTipVisible != value)
            {
                _isToolTipVisible = value;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Local page mode offers stick, button and mouse mappings. Every other mode offers only the
    /// stick mapping. The Ids skip 1, so a position in these lists is not the same as its Id.
    /// </summary>
    public void InitDataJoystick()
    {
        if (UniqueData.PageMode == "local")
        {
            JoystickMapList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=0,TypeName=StrResources.Joystick_Leftjoystick},
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=2,TypeName=StrResources.Joystick_Button},
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=3,TypeName=StrResources.Joystick_Mouse}
            };

            RightJoystickMapList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=0,TypeName=StrResources.Joystick_Rightjoystick},
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=2,TypeName=StrResources.Joystick_Button},
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=3,TypeName=StrResources.Joystick_Mouse}
            };
        }
        else
        {
            JoystickMapList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=0,TypeName=StrResources.Joystick_Leftjoystick}
            };

            RightJoystickMapList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.JoystickMapTypeDto{Id=0,TypeName=StrResources.Joystick_Rightjoystick}
            };
        }
    }

    /// <summary>
    /// Fills the motion option lists. The mouse mapping (Id 3) is added to MotionMapTypeList only
    /// when the device supports it, while SaicheMotionMapTypeList never includes it.
    /// </summary>
    public void InitDataMotion()
    {
        MotionTypeList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.MotionTypeDto>()
        {
            new LibCommon.Model.GamepadConfigBean.MotionTypeDto{Id=0,TypeName=StrResources.Sensing_Shoot},
            new LibCommon.Model.GamepadConfigBean.MotionTypeDto{Id=1,TypeName=StrResources.Sensing_Racing}
        };

        IsSupportMotionMouseFunc = GamePadVersionUtils.IsSupportKbMou(UniqueData.SelFDGDeviceInfo);
        if (IsSupportMotionMouseFunc)
        {
            MotionMapTypeList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.MotionMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=0,TypeName=StrResources.Close},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=1,TypeName=StrResources.Joystick_Leftjoystick},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=2,TypeName=StrResources.Joystick_Rightjoystick},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=3,TypeName=StrResources.Joystick_Mouse}
            };
        }
        else
        {
            MotionMapTypeList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.MotionMapTypeDto>()
            {
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=0,TypeName=StrResources.Close},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=1,TypeName=StrResources.Joystick_Leftjoystick},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=2,TypeName=StrResources.Joystick_Rightjoystick}
            };
        }

        SaicheMotionMapTypeList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.MotionMapTypeDto>() {
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=0,TypeName=StrResources.Close},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=1,TypeName=StrResources.Joystick_Leftjoystick},
                new LibCommon.Model.GamepadConfigBean.MotionMapTypeDto{Id=2,TypeName=StrResources.Joystick_Rightjoystick}
        };

        MotionOpenTypeList = new ObservableCollection<LibCommon.Model.GamepadConfigBean.MotionOpenTypeDto>()
        {
            new LibCommon.Model.GamepadConfigBean.MotionOpenTypeDto{Id=0,TypeName=StrResources.Sensing_Press},
            new LibCommon.Model.GamepadConfigBean.MotionOpenTypeDto{Id=1,TypeName=StrResources.Sensing_Hold}
        };

    }

    /// <summary>
    /// Loads the motion settings from the selected config into UI state. Any exception is
    /// swallowed, so a failure skips every step after it without notice. For example, a null
    /// SelGameConfig leaves all these values untouched.
    /// </summary>
    public void InitMotionUIConfigData()
    {
        try
        {
            int OpenType = SelGameConfig.Config.MotionMapping.OpenMapMethod;
            // MotionOpenTypeList has to be filled first, which InitDataMotion does. The selection
            // is matched by Id and becomes null when no entry matches.
            SelectedMotionOpenType = MotionOpenTypeList.FirstOrDefault(item => item.Id == OpenType);

            // Key names are looked up from the stored key ids and used to build the "off" icon
            // paths under resName.
            SelGameConfig.Config.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(SelGameConfig.Config.MotionMapping.OpenKeyId);

            string res = $"/Assets/Resources/product/{resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKey}_off.svg";
            SelGameConfig.Config.MotionMapping.OpenKeyRes = res;

            SelGameConfig.Config.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(SelGameConfig.Config.MotionMapping.OpenKeyExtId);

            res = $"/Assets/Resources/product/{resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKeyExt}_off.svg";
            SelGameConfig.Config.MotionMapping.OpenKeyExtRes = res;

            SelectedMotionTypeIndex = SelGameConfig.Config.MotionMapping.Mode;


            //motion
            if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 0)
            {
                IsShowExtButton = false;
            }
            else if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 1)
            {
                IsShowExtButton = true;
            }

            // Map type 3 shows the local content panel. Every other type shows the gamepad content
            // panel.
            if (SelGameConfig.Config.MotionMapping.MapType == 3)
            {
                IsShowLocalContent = true;
                IsShowGamePadContent = false;
            }
            else
            {
                IsShowLocalContent = false;
                IsShowGamePadContent = true;
            }

            MotionBgPic = $"/Assets/Resources/product/{resName}/motion_bg.jpg";
        }
        catch (Exception)
        {
        }
    }

    public DelegateCommand<string> OpenKeySettingCommand
    {
        get => _OpenKeySettingCommand = _OpenKeySettingCommand ?? new DelegateCommand<string>(ExecuteOpenKeySettingCommand);
    }

    /// <summary>
    /// 陀螺仪切换按键
    /// </summary>
    public void ExecuteOpenKeySettingCommand(string type)
    {
        if (IsStartListing == true) return;
        if (type == "0")
        {
            CurrentListenType = "one";
            SelGameConfig.Config.MotionMapping.OpenKeyRes = "";
        }
        else if (type == "1")
        {
            CurrentListenType = "two";
            SelGameConfig.Config.MotionMapping.OpenKeyExtRes = "";
        }
        RemoveIDeviceOperateData();
        SetIDeviceOperateData();
    }

    public DelegateCommand<JoyMapKeyboardUIData> JoyKeySettingCommand
    {
        get => _JoyKeySettingCommand = _JoyKeySettingCommand ?? new DelegateCommand<JoyMapKeyboardUIData>(ExecuteJoyKeySettingCommand);
    }

    /// <summary>
    /// 摇杆至键盘映射
    /// </summary>
    public void ExecuteJoyKeySettingCommand(JoyMapKeyboardUIData type)
    {
        if (CurrentJoyKey != null)
        {
            CurrentJoyKey.IsSelected = false;
        }
        CurrentJoyKey = type;
        CurrentJoyKey.IsSelected = true;
        KMHook.InsertHook(keyboardHookCallback, mouseHookCallback);
    }



}
