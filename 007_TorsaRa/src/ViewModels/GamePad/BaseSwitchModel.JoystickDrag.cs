/*
 * Maps joystick state onto the joystick settings screen for this gamepad view model. UpdatePoint
 * and updateCicle turn raw stick readings into dot positions around a 127 center.
 * InitJSUIConfigData copies the selected game config's left and right joystick mapping into
 * bindable properties, draggable curve points, key lists and icon paths. The drag-delta handlers
 * then move those curve points within clamped bounds, write the converted values back into
 * SelGameConfig, hand the config to App.SelGameConfig, mark the curve as custom, and redraw the
 * lines and tooltip data. These handlers clamp against Point1/Point2, RPoint1/RPoint2 and
 * ZeroValueL/ZeroValueR, which InitJSUIConfigData fills.
 */
using TorsaRa.ViewModels.GamePad.SwitchConfig;
using Gma.System.MouseKeyHook;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseSwitchModel : NavigationViewModel, SwitchConfig.IDeviceOperateData
    {
        public event EventHandler<byte[]> OnUsbOperatData;


        public LibCommon.Model.GamepadConfigBean.KeyMappingBean SelKeyMapping
        {
            get { return selKeyMapping; }
            set
            {
                // object.Equals accepts null on either side, so setting from or to null needs no
                // extra check, and an equal value returns before any change notification.
                if (object.Equals(selKeyMapping, value))
                    return;

                selKeyMapping = value;
                RaisePropertyChanged(nameof(SelKeyMapping));
            }
        }
        public Common.Model.IndexModel.GamepadConfigInfoShow GamepadConfigInfo
        {
            get { return gamepadConfigInfo; }
            set
            {
                if (object.Equals(gamepadConfigInfo, value))
                    return;

                gamepadConfigInfo = value;
                RaisePropertyChanged(nameof(GamepadConfigInfo));
            }
        }


        public bool IsShowTriggerBox
        {
            get { return isShowTriggerBox; }
            set
            {
                if (isShowTriggerBox == value) return;

                isShowTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowTriggerBox));
            }
        }
        public bool IsShowK1TriggerBox
        {
            get { return isShowK1TriggerBox; }
            set
            {
                if (isShowK1TriggerBox == value) return;

                isShowK1TriggerBox = value;
                RaisePropertyChanged(nameof(IsShowK1TriggerBox));
            }
        }
        /// <summary>
        /// The setter keeps IsShowAutoTriggerBox and IsShowCustomTriggerBox opposite each other, so
        /// exactly one of the two boxes is shown after any index change.
        /// </summary>
        public int SelectedTriggerModeBoxIndex
        {
            get => _SelectedTriggerModeBoxIndex;
            set
            {
                if (_SelectedTriggerModeBoxIndex == value) return;

                _SelectedTriggerModeBoxIndex = value;  // 0=自动，其他=自定义
                RaisePropertyChanged(nameof(SelectedTriggerModeBoxIndex));
                // The two flags are set after the index notification, so a synchronous listener on
                // SelectedTriggerModeBoxIndex still sees the old visibility; index 2 leaves auto
                // false and custom true, and index 0 reverses them.
                if (_SelectedTriggerModeBoxIndex == 0)
                {
                    IsShowAutoTriggerBox = true;
                    IsShowCustomTriggerBox=false;
                }
                else
                {
                    IsShowAutoTriggerBox = false;
                    IsShowCustomTriggerBox=true;
                }

            }
        }
        public bool IsShowCustomTriggerBox
        {
            get { return _isShowCustomTriggerBox; }
            set
            {
                if (_isShowCustomTriggerBox == value) return;

                _isShowCustomTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowCustomTriggerBox));
            }
        }
        public bool IsShowAutoTriggerBox
        {
            get { return _isShowAutoTriggerBox; }
            set
            {
                if (_isShowAutoTriggerBox == value) return;

                _isShowAutoTriggerBox = value;
                RaisePropertyChanged(nameof(IsShowAutoTriggerBox));
            }
        }
        public bool IsShowMotionBox
        {
            get { return isShowMotionBox; }
            set
            {
                if (isShowMotionBox == value) return;

                isShowMotionBox = value;
                RaisePropertyChanged(nameof(IsShowMotionBox));
            }
        }

        /// <summary>
        /// 左摇杆
        /// </summary>
        public void UpdatePoint(int lx, int ly)
        {
            // Distance of the reading from the center value GamepadRealMaxXYValue; a reading 30
            // right of center and 40 below it gives r = 50.
            int r = (int)Math.Sqrt((Math.Abs(lx - GamepadRealMaxXYValue) * Math.Abs(lx - GamepadRealMaxXYValue)) + (Math.Abs(ly - GamepadRealMaxXYValue) * Math.Abs(ly - GamepadRealMaxXYValue)));
            // Radius is capped at 127 so the dot stays inside a 0..254 box around 127, and radii
            // under 10 snap to 0 so small drift shows the dot centered.
            if (r > 127)
            {
                r = 127;
            }
            else if (r < 10)
            {
                r = 0;
            }

            // The y difference is flipped here and y is subtracted again when PosY is built, which
            // cancels out, so PosY moves the same way as ly; the trig clamps the radius while
            // keeping the direction.
            double o = (Math.Atan2(GamepadRealMaxXYValue - ly, lx - GamepadRealMaxXYValue));
            // Casting to int truncates toward zero: at 45 degrees with r = 127, r * cos is about
            // 89.8 and x becomes 89.
            int x = (int)(r * Math.Cos(o));
            int y = (int)(r * Math.Sin(o));


            // Example: a reading 200 right of center clamps r to 127 at angle 0, giving PosX 254
            // and PosY 127; a reading 5 away gives r 0 and PosX = PosY = 127.
            int PosX = 127 + x;
            int PosY = 127 - y;

            // PosX is scaled into LeftJoyY and PosY into LeftJoyX, each shifted by PointHalf, the
            // same offset the drag handlers use in their bounds.
            LeftJoyY = getUIPosition(PosX) - PointHalf;
            LeftJoyX = getUIPosition(PosY) - PointHalf;

        }

        /// <summary>
        /// 右摇杆
        /// </summary>
        public void updateCicle(int x, int y)
        {
            // Same radius clamp, dead zone and angle math as UpdatePoint, but the 0..254 result is
            // stored as is in RightJoyX/RightJoyY with no getUIPosition scaling, no PointHalf
            // shift and no axis swap, then logged.
            int r = (int)Math.Sqrt((Math.Abs(x - GamepadRealMaxXYValue) * Math.Abs(x - GamepadRealMaxXYValue)) + (Math.Abs(y - GamepadRealMaxXYValue) * Math.Abs(y - GamepadRealMaxXYValue)));
            if (r > 127)
            {
                r = 127;
            }
            else if (r < 10) 
            { 
                r = 0;
            }

            double o = Math.Atan2(GamepadRealMaxXYValue - y, x - GamepadRealMaxXYValue);
            int dx = (int)(r * Math.Cos(o));
            int dy = (int)(r * Math.Sin(o));

            int PosX = 127 + dx;
            int PosY = 127 - dy;



            RightJoyX = PosX;
            RightJoyY = PosY;
            LibCommon.Utils.FLog.d("RightJoyX:"+RightJoyX.ToString()+"    RightJoyY:"+ RightJoyY.ToString());
        }

        /// <summary>
        /// Scales a 0..MaxDataValue position linearly to 0..MaxUIValue using float division, then
        /// truncates; pos equal to MaxDataValue maps to MaxUIValue and half of it maps to half.
        /// </summary>
        private int getUIPosition(int pos)
        {
            return (int)(MaxUIValue * ((float)pos / (float)MaxDataValue));
        }

        /// <summary>
        /// Loads the selected game config's joystick mapping into this view model. Any exception is
        /// logged, reported and swallowed, so properties assigned before the failure keep their new
        /// values.
        /// </summary>
        public void InitJSUIConfigData()
        {
            try
            {
                // Returns before touching any UI state when either stick mapping or the selected
                // device is missing, leaving earlier values in place.
                if (SelGameConfig.Config.JoyMapping.LeftJoystic == null || SelGameConfig.Config.JoyMapping.RightJoystic == null)
                {
                    return;
                }

                if (Common.DataManager.UniqueData.SelFDGDeviceInfo == null)
                { return; }

                // The background path is built from the selected device's ResName, so each product
                // folder supplies its own joystick_bg.jpg.
                JoystickBgPic = $"/Assets/Resources/product/{Common.DataManager.UniqueData.SelFDGDeviceInfo.ResName}/joystick_bg.jpg";
                IsShowLeft = true;
                IsShowRight = false;
                // Point0 X/Y seed the left dot with X and Y swapped, as UpdatePoint also does; the
                // right dot is seeded from Point1 the same way.
                LeftJoyY = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X;
                LeftJoyX = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y;

                RightJoyY = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X;
                RightJoyX = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y;
                // JoyMapList has Id 0 for the left stick and Id 1 for the right; the lookups below
                // match a map type against Id, so a map type other than 0 or 1 leaves that
                // selection null.
                JoyMapList = new List<Common.Model.UI.JoystickMap>()
                {
                    new Common.Model.UI.JoystickMap()
                    {
                        Id=0,
                        MapType=0,
                        Name="左摇杆",
                    },
                    new Common.Model.UI.JoystickMap()
                    {
                         Id=1,
                        MapType=1,
                        Name="右摇杆",
                    }
                };
                // Map types default to 0, the left-stick entry, when a stick has no Config.
                int LeftJoystickMapType = 0;
                int RightJoystickMapType = 0;
                if (SelGameConfig.Config.JoyMapping.LeftJoystic.Config != null)
                {
                    LeftJoystickMapType = SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType;
                }
                if (SelGameConfig.Config.JoyMapping.RightJoystic.Config != null)
                {
                    RightJoystickMapType = SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType;
                }
                if (SelGameConfig.Config.JoyMapping.LeftJoystic.Curve != null)
                {
                    SelectedCurveTypeIndex = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type;
                }
                if (SelGameConfig.Config.JoyMapping.RightJoystic.Curve != null)
                {
                    SelectedRightCurveTypeIndex = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type;
                }
                SelJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == LeftJoystickMapType);
                SelRightJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == RightJoystickMapType);
                JoyLeftIsRound = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.RoundType;
                JoyRightIsRound = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.RoundType;

                // Center and edge are converted to display values; the same center value is stored
                // again as ZeroValueL/ZeroValueR below, which the Point1 drag handlers use as
                // their lower X bound.
                JoyCenter = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero);
                JoyEdge = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge);

                JoyCenterR = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero);
                JoyEdgeR = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge);


                // left
                Point1.X = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X);
                Point1.Y = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y);

                // Point1/Point2 (left) and RPoint1/RPoint2 (right) hold the curve's two control
                // points in canvas units; the drag handlers convert them back with UIToGamepadData
                // after each move.
                Point2.X = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X);
                Point2.Y = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y);

                // right
                RPoint1.X = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X);
                RPoint1.Y = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y);

                RPoint2.X = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X);
                RPoint2.Y = Common.Utils.JoystickDataConvert.GamepadToUIData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y);

                ZeroValueL = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero);
                ZeroValueR = Common.Utils.JoystickDataConvert.GamepadToShowData(SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero);

                DirectNumL = SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DirectNum;
                DirectNumR = SelGameConfig.Config.JoyMapping.RightJoystic.Config.DirectNum;

                JoyDeadZoneL = SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone;
                JoyDeadZoneR = SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone;


                // SensX and SensY are cast to int, dropping any fraction, so 1.8 becomes 1.
                JoySensXL = (int)SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX;
                JoySensYL = (int)SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY;


                JoySensXR = (int)SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX;
                JoySensYR = (int)SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY;
                // Lines are redrawn only after both curves' points and values are in place.
                RefreshLine();
                refreshLineR();
                // Default curve tip text, replaced by the K2 variant when the selected device is
                // in the K2 series.
                JoyCurverTip = Assets.Localization.Language.StrResources.Joystick_Description2;
                
                if(LibCommon.Utils.GamePadVersionUtils.IsK2Serial(Common.DataManager.UniqueData.SelFDGDeviceInfo))
                {
                    JoyCurverTip = Assets.Localization.Language.StrResources.Joystick_Description_K2_2;
                }
                // These selections come from JoystickMapList and RightJoystickMapList, separate
                // from JoyMapList built above, and read Config.MapType again.
                SelectedLeftJoystickMapType = JoystickMapList.FirstOrDefault(t => t.Id == SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType);
                SelectedRightJoystickMapType = RightJoystickMapList.FirstOrDefault(t => t.Id == SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType);


                LeftJoyKeys = new System.Collections.ObjectModel.ObservableCollection<Common.Model.UI.JoyMapKeyboardUIData>();
                RightJoyKeys = new System.Collections.ObjectModel.ObservableCollection<Common.Model.UI.JoyMapKeyboardUIData>();

                // A key list that is missing or not exactly four long is replaced in the config
                // itself with D, W, A, S; the loops below index leftIndex and rightIndex by
                // position, and this keeps that position within 0..3.
                if (SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList == null || SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList.Count != 4)
                {
                    SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList = new List<string>()
                    {
                      "D",
                       "W",
                        "A",
                        "S",
                    };
                }
                if (SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList == null || SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList.Count != 4)
                {
                    SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList = new List<string>()
                    {
                      "D",
                       "W",
                        "A",
                        "S",
                    };
                }
                // Position order is right, up, left, down, so the default D, W, A, S pairs D with
                // right, W with up, A with left and S with down.
                Dictionary<int, string> leftIndex = new Dictionary<int, string>()
                {
                    {0,"lright" },
                    {1,"lup" },
                    {2,"lleft" },
                    {3,"ldown" },
                };
                Dictionary<int, string> rightIndex = new Dictionary<int, string>()
                {
                    {0,"rright" },
                    {1,"rup" },
                    {2,"rleft" },
                    {3,"rdown" },
                };
                int i = 0;
                // Each key gets the direction icon for its position and a key icon named after the
                // key string, both in their _off variant.
                foreach ( var item in SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList)
                {
                    Common.Model.UI.JoyMapKeyboardUIData keyData = new Common.Model.UI.JoyMapKeyboardUIData();
                    keyData.Keyboard = item;
                    keyData.ShowRes = $"/Assets/Resources/product/common/mapkey/map_{leftIndex[i]}_off.svg";
                    keyData.MapShowRes = $"/Assets/Resources/product/common/keymou/key/{item}_off.svg";
                    LeftJoyKeys.Add(keyData);
                    i++;
                }
                i= 0;
                foreach (var item in SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList)
                {
                    Common.Model.UI.JoyMapKeyboardUIData keyData = new Common.Model.UI.JoyMapKeyboardUIData();
                    keyData.Keyboard = item;
                    keyData.ShowRes = $"/Assets/Resources/product/common/mapkey/map_{rightIndex[i]}_off.svg";

                    keyData.MapShowRes = $"/Assets/Resources/product/common/keymou/key/{item}_off.svg";
                    RightJoyKeys.Add(keyData);
                    i++;
                }

                // Curve points for both sticks are computed last, after the UI points and lines
                // exist.
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve,true);
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve,false);

            }
            catch (Exception ex)
            {
                // Failures go to the local log and are also sent through
                // ALiErrLogUtils.SendLogToServer; the exception does not propagate to the caller.
                LibCommon.Utils.FLog.LogException(ex);
                Common.Utils.ALiErrLogUtils.SendLogToServer(ex);

            }

        }

        /// <summary>
        /// Drag commands are created on first access and cached in their backing fields, so
        /// bindings get the same instance each time.
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragCompletedPoint1Command => _DragCompletedPoint1Command ?? (_DragCompletedPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedPoint1Command));
        private void ExecuteDragCompletedPoint1Command(DragDeltaEventArgs obj)
        {
        }

        public DelegateCommand<DragDeltaEventArgs> DragCompletedCommand => _DragCompletedCommand ?? (_DragCompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedCommand));

        /// <summary>
        /// On left drag completion the curve is marked custom (3) both in the bound index and in
        /// the stored left curve config.
        /// </summary>
        private void ExecuteDragCompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedCurveTypeIndex = 3;//自定义
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type = this.SelectedCurveTypeIndex;  
        }

        public DelegateCommand<DragDeltaEventArgs> DragCompletedRightPoint1Command => _DragCompletedRightPoint1Command ?? (_DragCompletedRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedRightPoint1Command));

        private void ExecuteDragCompletedRightPoint1Command(DragDeltaEventArgs obj)
        {
        }

        public DelegateCommand<DragDeltaEventArgs> DragRightPoint2CompletedCommand => _DragRightPoint2CompletedCommand ?? (_DragRightPoint2CompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragRightPoint2CompletedCommand));

        /// <summary>
        /// Right-stick counterpart: writes type 3 into the right curve config as well as the bound
        /// index.
        /// </summary>
        private void ExecuteDragRightPoint2CompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedRightCurveTypeIndex = 3;//自定义
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type = this.SelectedRightCurveTypeIndex;
        }



      
        public DelegateCommand<DragDeltaEventArgs> DragDeltaPoint1Command => _DragDeltaPoint1Command ?? (_DragDeltaPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaPoint1Command));
        /// <summary>
        /// Moves the left curve's first control point by one drag step; vertical change is
        /// subtracted because screen Y grows downward, so dragging upward increases Point1.Y.
        /// </summary>
        private void ExecuteDragDeltaPoint1Command(DragDeltaEventArgs e)
        {
            double Xofset = Point1.X + e.HorizontalChange;
            double Yofset = Point1.Y - e.VerticalChange;

            // X stays between -PointHalf and Point2.X so the first point never passes the second;
            // Y stays between a floor derived from Line1.Y1 and Point2.Y.
            if (Xofset < -PointHalf)
                Xofset = -PointHalf;
            else if (Xofset > Point2.X)
                Xofset = Point2.X;

            if (Yofset < (Common.Utils.JoystickDataConvert.UIMaxMaxValue - Line1.Y1 - PointHalf))
                Yofset = (Common.Utils.JoystickDataConvert.UIMaxMaxValue - Line1.Y1 - PointHalf);
            else if (Yofset > Point2.Y)
                Yofset = Point2.Y;

            // The cast applies to Xofset + 15 alone, then integer math gives a percentage: with a
            // sample RealCalMaxXYValue of 300, X = 45 gives 60 * 100 / 300 = 20.
            int showval = (int)(Xofset + 15) * 100 / RealCalMaxXYValue;

            // Points at or left of the zero value snap to it: with the sample 300 and ZeroValueL
            // 20, X = 30 gives 15, so showval becomes 20 and X is reset to 20 * 300 / 100 - 15 =
            // 45, the inverse of the formula above.
            if (showval <= ZeroValueL)
            {
                showval = (int)ZeroValueL;
                Xofset = showval * RealCalMaxXYValue / 100 - 15;

            }


            Point1.X = Xofset;
            Point1.Y = Yofset;

            // Canvas positions go through an int cast before UIToGamepadData, dropping fractions;
            // the config object is then assigned to App.SelGameConfig so the app-level selection
            // holds the edited mapping.
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X = Common.Utils.JoystickDataConvert.UIToGamepadData((int)Point1.X);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y = Common.Utils.JoystickDataConvert.UIToGamepadData((int)Point1.Y);
            App.SelGameConfig.Config = SelGameConfig.Config;
            // Any drag step marks the curve as custom (3); here only the bound index is assigned,
            // while Curve.Type is written by the drag-completed handler.
            SelectedCurveTypeIndex = 3;//自定义
            RefreshLine();
            // Curve points are recomputed on each drag step only for devices that support the V31
            // config.
            if (LibCommon.Utils.GamePadVersionUtils.IsSupportV31Config(Common.DataManager.UniqueData.SelFDGDeviceInfo))
            {
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
            }

            UpdateJoyShowPoint(Point1);

            IsToolTipVisible = true;
        }

      
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint1Command => _DragDeltaRightPoint1Command ?? (_DragDeltaRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint1Command));
        /// <summary>
        /// Right-stick mirror of the Point1 handler, bounded by RPoint2, RLine1 and ZeroValueR and
        /// writing Point0 of the right curve.
        /// </summary>
        private void ExecuteDragDeltaRightPoint1Command(DragDeltaEventArgs e)
        {
            double Xofset = RPoint1.X + e.HorizontalChange;
            double Yofset = RPoint1.Y - e.VerticalChange;

            if (Xofset < -PointHalf)
                Xofset = -PointHalf;
            else if (Xofset > RPoint2.X)
                Xofset = RPoint2.X;

            if (Yofset < (Common.Utils.JoystickDataConvert.UIMaxMaxValue - RLine1.Y1 - PointHalf))
                Yofset = (Common.Utils.JoystickDataConvert.UIMaxMaxValue - RLine1.Y1 - PointHalf);
            else if (Yofset > RPoint2.Y)
                Yofset = RPoint2.Y;

            int showval = (int)(Xofset + 15) * 100 / RealCalMaxXYValue;

            if (showval <= ZeroValueR)
            {
                showval = (int)ZeroValueR;
                Xofset = showval * RealCalMaxXYValue / 100 - 15;

            }


            RPoint1.X = Xofset;
            RPoint1.Y = Yofset;

            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X = Common.Utils.JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y = Common.Utils.JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
            App.SelGameConfig.Config = SelGameConfig.Config;
            SelectedRightCurveTypeIndex = 3;//自定义
            refreshLineR();

            if (LibCommon.Utils.GamePadVersionUtils.IsSupportV31Config(Common.DataManager.UniqueData.SelFDGDeviceInfo))
            {
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
            }

            UpdateJoyShowPoint(RPoint1);

            // This recompute runs whatever IsSupportV31Config returns, so the right-curve points
            // are updated on every drag step.
            CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);

            IsToolTipVisible = true;
        }
        /// <summary>
        /// Fills ShowPoint with the dragged point's position as percentages, using the same formula
        /// as the zero-value check, plus a tooltip spot shifted 20 units, chosen by quadrant around
        /// 127.
        /// </summary>
        public void UpdateJoyShowPoint(Common.Model.UI.DraggablePointViewModel point)
        {
            ShowPoint.X = (int)(point.X + 15) * 100 / RealCalMaxXYValue;
            ShowPoint.Y = (int)(point.Y + 15) * 100 / RealCalMaxXYValue;

            int xx = (int)point.X - 127;
            int yy = (int)point.Y - 127;
            // Example: a point at (200, 50) gives xx 73 and yy -77 and takes the last branch, so
            // RevX is 180 and RevY is 70; when xx or yy is exactly 0 no branch matches and
            // RevX/RevY keep their previous values.
            if (xx > 0 && yy > 0)
            {
                ShowPoint.RevX = (int)point.X - 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (xx < 0 && yy > 0)
            {
                ShowPoint.RevX = (int)point.X + 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (xx < 0 && yy < 0)
            {
                ShowPoint.RevX = (int)point.X + 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (xx > 0 && yy < 0)
            {
                ShowPoint.RevX = (int)point.X - 20;
                ShowPoint.RevY = (int)point.Y + 20;
            }
        }

        public Common.Model.UI.DraggablePointViewModel.PointModel ShowPoint
        {
            get { return showPoint; }
            set
            {
                if (object.Equals(showPoint, value))
                    return;

                showPoint = value;

                // Assigning a different ShowPoint instance re-raises change for the four
                // drag-delta commands before ShowPoint itself; UpdateJoyShowPoint edits the
                // existing instance's members and does not go through this setter.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaPoint1Command)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRightPoint1Command)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRightPoint2Command)));
                RaisePropertyChanged(nameof(ShowPoint));
            }
        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaCommand => _DragDeltaCommand ?? (_DragDeltaCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaCommand));
        private void ExecuteDragDeltaCommand(DragDeltaEventArgs e)
        {
            // Moves the left curve's second control point; its range starts at Point1 on both
            // axes, so the two points cannot cross.
            double Xofset = Point2.X + e.HorizontalChange;
            double Yofset = Point2.Y - e.VerticalChange;

            // The X cap comes from the edge setting: _joyEdge 20 gives showEdge 80, which
            // ShowDataToUiData turns into a canvas X; a negative edge allows the full 100.
            var showEdge = _joyEdge >= 0 ? 100 - _joyEdge : 100;

            var maxXValue = Common.Utils.JoystickDataConvert.ShowDataToUiData(showEdge);
            LibCommon.Utils.FLog.d($"mCenterX1:{Xofset}");

            // X is limited to maxXValue once X plus PointHalf exceeds it, and never drops below
            // Point1.X.
            if (Xofset < Point1.X)
                Xofset = Point1.X;
            else if (Xofset + PointHalf > maxXValue)
                Xofset = maxXValue;

            LibCommon.Utils.FLog.d($"mCenterX2:{Xofset}___maxXValue:{maxXValue}");
            // The Y ceiling is UIMaxMaxValue minus PointHalf and Line3.Y2, compared against Y plus
            // PointHalf.
            if (Yofset < Point1.Y)
                Yofset = Point1.Y;
            else if (Yofset + PointHalf > Common.Utils.JoystickDataConvert.UIMaxMaxValue - PointHalf - Line3.Y2)
                Yofset = Common.Utils.JoystickDataConvert.UIMaxMaxValue - PointHalf - Line3.Y2;

            Point2.X = Xofset;
            Point2.Y = Yofset;

            // On-screen Point2 is stored as the curve's Point1_X/Point1_Y pair, since on-screen
            // Point1 holds Point0.
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X = Common.Utils.JoystickDataConvert.UIToGamepadData((int)Point2.X);
            SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y = Common.Utils.JoystickDataConvert.UIToGamepadData((int)Point2.Y);
            App.SelGameConfig.Config = SelGameConfig.Config;
            SelectedCurveTypeIndex = 3;//自定义



            RefreshLine();
            if (LibCommon.Utils.GamePadVersionUtils.IsSupportV31Config(Common.DataManager.UniqueData.SelFDGDeviceInfo))
            {
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
            }
            UpdateJoyShowPoint(Point2);

            // Also runs whatever the V31 check returns, as in the right-stick Point1 handler.
            CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
            IsToolTipVisible = true;
        }

        //右摇杆
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint2Command => _DragDeltaRightPoint2Command ?? (_DragDeltaRightPoint2Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint2Command));
        /// <summary>
        /// Right-stick mirror of the Point2 handler, using RPoint1, RLine3 and _joyEdgeR for its
        /// bounds.
        /// </summary>
        private void ExecuteDragDeltaRightPoint2Command(DragDeltaEventArgs e)
        {
            double Xofset = RPoint2.X + e.HorizontalChange;
            double Yofset = RPoint2.Y - e.VerticalChange;



            var showEdge = _joyEdgeR >= 0 ? 100 - _joyEdgeR : 100;

            var maxXValue = Common.Utils.JoystickDataConvert.ShowDataToUiData(showEdge);

            if (Xofset < RPoint1.X)
                Xofset = RPoint1.X;
            else if (Xofset + PointHalf > maxXValue)
                Xofset = maxXValue;

            // The Y limit comes from the right curve's RLine3.
            if (Yofset < RPoint1.Y)
                Yofset = RPoint1.Y;
            else if (Yofset + PointHalf > Common.Utils.JoystickDataConvert.UIMaxMaxValue - PointHalf - RLine3.Y2)
                Yofset = Common.Utils.JoystickDataConvert.UIMaxMaxValue - PointHalf - RLine3.Y2;

            RPoint2.X = Xofset;
            RPoint2.Y = Yofset;

            // RPoint2 is written to the right curve's Point1_X/Point1_Y pair.
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X = Common.Utils.JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
            SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y = Common.Utils.JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);
            App.SelGameConfig.Config = SelGameConfig.Config;
            SelectedRightCurveTypeIndex = 3;//自定义

            refreshLineR();

            if (LibCommon.Utils.GamePadVersionUtils.IsSupportV31Config(Common.DataManager.UniqueData.SelFDGDeviceInfo))
            {
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
            }
            UpdateJoyShowPoint(RPoint2);

            CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
            IsToolTipVisible = true;
        }







        /// <summary>
        /// Created on first access and cached like the drag commands; its handler takes an untyped
        /// parameter.
        /// </summary>
        public DelegateCommand<Object> AdjustCurveCommand => _AdjustCurveCommand ?? (_AdjustCurveCommand = new DelegateCommand<Object>(ExecuteAdjustCurveCommand));

    }
}
