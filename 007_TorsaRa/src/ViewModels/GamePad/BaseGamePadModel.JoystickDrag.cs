/*
 * Runs the joystick settings screen of the gamepad view model. InitJSUIConfigData copies the
 * selected game config's left and right stick curves, dead zones, sensitivities and four-key
 * mappings into bindable properties. The drag handlers then move the curve control points
 * (Point1/Point2 for the left stick, RPoint1/RPoint2 for the right), clamp them and write the
 * result straight back into SelGameConfig. Each drag step also assigns that config to
 * App.SelGameConfig, redraws the lines and updates the tooltip point. UpdatePoint and updateCicle
 * turn raw stick readings into clamped polar positions for the live indicators, and the remaining
 * properties switch trigger, motion and key-list panels on or off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LibCommon;
using LibCommon.Utils;
using Prism.Commands;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Model.IndexModel;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Utils;
using TorsaRa.ViewModels.GamePad.Config;
using LibCommon.Model.GamepadConfigBean;
using Newtonsoft.Json;
using Prism.Events;
using Gma.System.MouseKeyHook;
using TorsaRa.Common;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using System.Net.WebSockets;
using static System.Net.Mime.MediaTypeNames;
using Newtonsoft.Json.Serialization;
using System.Windows.Controls;
using System.Security.Policy;
using Middleware;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32.TaskScheduler;
using static LibCommon.Model.GamepadConfigBean.KeyMappingBean;

namespace TorsaRa.ViewModels.GamePad
{
    public partial class BaseGamePadModel : NavigationViewModel, IDeviceOperateData
    {

        #region 适配赛车月刚上地球

        #region 摇杆轴向xy对外隐藏
        /// <summary>
        /// The setter compares with Equals and returns early, so assigning the same collection
        /// again raises no change notification.
        /// </summary>
        public ObservableCollection<KeyMappingBean> CZExtKeyList
        { get => czExtKeyList; set { if (Equals(czExtKeyList, value)) return; czExtKeyList = value; OnPropertyChanged(nameof(CZExtKeyList)); } }
        public ObservableCollection<KeyMappingBean> MsExtKeyList
        { get => msExtKeyList; set { if (Equals(msExtKeyList, value)) return; msExtKeyList = value; OnPropertyChanged(nameof(MsExtKeyList)); } }
        #endregion

        #region USB数据传输
        /// <summary>
        /// USB操作数据回调
        /// </summary>
        public event EventHandler<byte[]> OnUsbOperatData;
        #endregion

        #endregion
        /// <summary>
        /// Raises a change only when a different mapping is assigned, so re-selecting the current
        /// item does not notify the view.
        /// </summary>
        public KeyMappingBean SelKeyMapping
        { get => selKeyMapping; set { if (Equals(selKeyMapping, value)) return; selKeyMapping = value; RaisePropertyChanged(); } }
        public GamepadConfigInfoShow GamepadConfigInfo
        { get => gamepadConfigInfo; set { if (Equals(gamepadConfigInfo, value)) return; gamepadConfigInfo = value; RaisePropertyChanged(); } }
        /// <summary>
        /// Uses the explicit property name string rather than the caller name, so a rename of this
        /// property must update that string too.
        /// </summary>
        public bool IsShowTriggerBox
        {
            get { return isShowTriggerBox; }
            set
            {
                if (isShowTriggerBox == value)
                    return;
                isShowTriggerBox = value;
                this.RaisePropertyChanged("IsShowTriggerBox");
            }
        }

        public bool IsShowK1TriggerBox
        {
            get => isShowK1TriggerBox;
            set { if (isShowK1TriggerBox == value) return; isShowK1TriggerBox = value; RaisePropertyChanged(); }
        }


        #region 自定义扳机相关
        /// <summary>
        /// Index 0 shows the auto trigger panel; any other value, including negatives, shows the
        /// custom panel, so the two visibility flags are always opposite after a change. Because an
        /// unchanged index returns early, setting the current value again does not resync the
        /// flags.
        /// </summary>
        public int SelectedTriggerModeBoxIndex
        {
            get => _SelectedTriggerModeBoxIndex;
            set
            {
                if (_SelectedTriggerModeBoxIndex == value) return;
                _SelectedTriggerModeBoxIndex = value;
                RaisePropertyChanged();
                if (_SelectedTriggerModeBoxIndex == 0)
                {
                    IsShowAutoTriggerBox = true;
                    IsShowCustomTriggerBox = false;
                }
                else
                {
                    IsShowAutoTriggerBox = false;
                    IsShowCustomTriggerBox = true;
                }

            }
        }
        /// <summary>
        /// Driven by SelectedTriggerModeBoxIndex; setting it directly can leave it out of step with
        /// IsShowAutoTriggerBox.
        /// </summary>
        public bool IsShowCustomTriggerBox
        {
            get => _isShowCustomTriggerBox;
            set { if (_isShowCustomTriggerBox == value) return; _isShowCustomTriggerBox = value; RaisePropertyChanged(); }
        }
        public bool IsShowAutoTriggerBox
        {
            get => _isShowAutoTriggerBox;
            set { if (_isShowAutoTriggerBox == value) return; _isShowAutoTriggerBox = value; RaisePropertyChanged(); }
        }
        #endregion

        #region 是否显示陀螺仪设置
        /// <summary>
        /// Toggles the motion settings panel; notifies only on an actual change.
        /// </summary>
        public bool IsShowMotionBox
        {
            get => isShowMotionBox;
            set { if (isShowMotionBox == value) return; isShowMotionBox = value; RaisePropertyChanged(); }
        }
        #endregion

        #region K2摇杆设置
        /// <summary>
        /// Treats GamepadRealMaxXYValue as the centre, takes the distance of the reading from it,
        /// caps it at 127 and zeroes anything under 10, then rebuilds the offset from the angle so
        /// the marker stays inside a circle. Example: a reading 100 right of centre and level with
        /// it gives radius 100, angle 0, x 100, y 0. Offsets (3,4) give radius 5, which becomes 0
        /// and parks the marker at 127,127.
        /// </summary>
        public void UpdatePoint(int lx, int ly)
        {
            int devalue = (int)Math.Sqrt((Math.Abs(lx - GamepadRealMaxXYValue) * Math.Abs(lx - GamepadRealMaxXYValue) + (Math.Abs(ly - GamepadRealMaxXYValue) * Math.Abs(ly - GamepadRealMaxXYValue))));
            if (devalue > 127)
            {
                devalue = 127;
            }
            else if (devalue < 10)
            {
                devalue = 0;
            }
            // The y difference is taken as centre minus reading so that a smaller raw y gives a
            // positive angle.
            double pi = Math.Atan2(GamepadRealMaxXYValue - ly, lx - GamepadRealMaxXYValue);
            int x = (int)(devalue * Math.Cos(pi));
            int y = (int)(devalue * Math.Sin(pi));

            // The horizontal component feeds LeftJoyY and the vertical one feeds LeftJoyX; both
            // are scaled to UI units and shifted by PointHalf so the marker's centre, not its
            // corner, sits on the position.
            LeftJoyY = getUIPosition(127 + x) - PointHalf;
            LeftJoyX = getUIPosition(127 - y) - PointHalf;
        }
        /// <summary>
        /// Same clamped polar calculation as UpdatePoint, but the right-stick result stays in data
        /// units around 127 with no UI scaling or PointHalf offset, and x and y are not swapped.
        /// </summary>
        public void updateCicle(int x, int y)
        {
            int devalue = (int)Math.Sqrt((Math.Abs(x - GamepadRealMaxXYValue) * Math.Abs(x - GamepadRealMaxXYValue) + (Math.Abs(y - GamepadRealMaxXYValue) * Math.Abs(y - GamepadRealMaxXYValue))));
            if (devalue > 127)
            {
                devalue = 127;
            }
            else if (devalue < 10)
            {
                devalue = 0;
            }
            double pi = Math.Atan2(GamepadRealMaxXYValue - y, x - GamepadRealMaxXYValue);
            int x2 = (int)(devalue * Math.Cos(pi));
            int y2 = (int)(devalue * Math.Sin(pi));

            // The y term is subtracted, so an upward offset lowers RightJoyY.
            RightJoyX = 127 + x2;
            RightJoyY = 127 - y2;
            FLog.d("RightJoyX:" + RightJoyX + "    RightJoyY:" + RightJoyY);

        }
        /// <summary>
        /// Scales a data value by MaxUIValue / MaxDataValue in float, then truncates. Example: pos
        /// equal to MaxDataValue yields MaxUIValue, and half of it yields half of MaxUIValue,
        /// rounded down.
        /// </summary>
        private int getUIPosition(int pos)
        {
            return (int)(MaxUIValue * ((float)pos / (float)MaxDataValue));
        }
        /// <summary>
        /// Must run after SelGameConfig and UniqueData.SelFDGDeviceInfo are set; it rebuilds every
        /// joystick property from the config and also writes default key lists back into that
        /// config. Any exception is logged and reported, and properties assigned before the failure
        /// keep their new values.
        /// </summary>
        public void InitJSUIConfigData()
        {
            try
            {
                // Stops early when either stick mapping is missing, since nearly every line below
                // reads both sticks.
                if (SelGameConfig != null && (SelGameConfig.Config.JoyMapping.LeftJoystic == null || SelGameConfig.Config.JoyMapping.RightJoystic == null))
                {
                    return;
                }
                // The background image path needs the device's ResName, so nothing is shown
                // without a selected device.
                if (UniqueData.SelFDGDeviceInfo == null)
                {
                    return;
                }
                // Each device has its own resource folder holding joystick_bg.jpg.
                JoystickBgPic = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + "/joystick_bg.jpg";
                // The left stick panel is the one shown first.
                IsShowLeft = true;
                IsShowRight = false;
                // These take the raw curve values directly, unlike UpdatePoint, which converts to
                // UI units first.
                LeftJoyY = this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X;
                LeftJoyX = this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y;
                RightJoyY = this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X;
                RightJoyX = this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y;
                // Only Ids 0 and 1 exist, so a stored MapType outside that range makes the
                // FirstOrDefault lookups below return null.
                JoyMapList = new List<JoystickMap>() {
                    new JoystickMap(){ Id=0,MapType=0,Name="左摇杆"},
                    new JoystickMap(){ Id=1,MapType=1,Name="右摇杆"},
                };
                // Defaults to 0 when a stick has no Config block.
                int LeftJoystickMapType = 0;
                int RightJoystickMapType = 0;
                if (this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config != null)
                {
                    LeftJoystickMapType = this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType;
                }
                if (this.SelGameConfig.Config.JoyMapping.RightJoystic.Config != null)
                {
                    RightJoystickMapType = this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType;
                }
                if (this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve != null)
                {
                    this.SelectedCurveTypeIndex = this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type;
                }
                if (this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve != null)
                {
                    this.SelectedRightCurveTypeIndex = this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type;
                }
                this.SelJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == LeftJoystickMapType);
                this.SelRightJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == RightJoystickMapType);

                // Round type and the centre/edge values come from the curve, converted to display
                // units by GamepadToShowData.
                this.JoyLeftIsRound = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.RoundType;
                this.JoyRightIsRound = SelGameConfig.Config.JoyMapping.RightJoystic.Curve.RoundType;

                this.JoyCenter = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero);
                this.JoyEdge = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Edge);
                this.JoyCenterR = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero);
                this.JoyEdgeR = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Edge);

                //摇杆中心-Point1或者边缘-》Point2变更联动做处理
                Point1.X = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X);
                // Point1/Point2 are the left curve's two control points in UI units, and
                // RPoint1/RPoint2 are the right curve's. The drag handlers keep Point1 at or below
                // Point2 on both axes.
                Point1.Y = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y);
                Point2.X = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X);
                Point2.Y = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y);
                RPoint1.X = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X);
                RPoint1.Y = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y);
                RPoint2.X = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X);
                RPoint2.Y = JoystickDataConvert.GamepadToUIData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y);
                // Writes the backing fields directly, so no property setter runs. _zeroValueR
                // feeds ZeroValueR, the lower bound in the right Point1 drag.
                _zeroValueL = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero);
                _zeroValueR = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero);
                // Only the right stick is passed through UpdatePointByZeroEdge here, using its
                // centre and edge fields just assigned above.
                UpdatePointByZeroEdge(false, _joyCenterR, _joyEdgeR);

                DirectNumL = SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DirectNum;
                DirectNumR = SelGameConfig.Config.JoyMapping.RightJoystic.Config.DirectNum;

                JoyDeadZoneL = SelGameConfig.Config.JoyMapping.LeftJoystic.Config.DeadZone;
                JoyDeadZoneR = SelGameConfig.Config.JoyMapping.RightJoystic.Config.DeadZone;

                // Sensitivities are cast to int, so any fractional part stored in the config is
                // dropped.
                JoySensXL = (int)SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensX;
                JoySensYL = (int)SelGameConfig.Config.JoyMapping.LeftJoystic.Config.SensY;

                JoySensXR = (int)SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensX;
                JoySensYR = (int)SelGameConfig.Config.JoyMapping.RightJoystic.Config.SensY;
                if (GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo))
                {
                    RefreshLine();
                    refreshLineR();
                }
                else
                {
                    RefreshLine();
                    refreshLineR();
                }
                // The K2 series gets its own description text; every other device keeps the
                // default.
                JoyCurverTip = StrResources.Joystick_Description2;
                if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                {
                    JoyCurverTip = StrResources.Joystick_Description_K2_2;
                }

                // Uses JoystickMapList and RightJoystickMapList, separate from the two-entry
                // JoyMapList built above.
                SelectedLeftJoystickMapType = JoystickMapList.FirstOrDefault(t => t.Id == this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapType);
                SelectedRightJoystickMapType = RightJoystickMapList.FirstOrDefault(t => t.Id == this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapType);
                // Fresh collections are created on each call, so re-running this method does not
                // append duplicate keys.
                LeftJoyKeys = new ObservableCollection<JoyMapKeyboardUIData>();
                RightJoyKeys = new ObservableCollection<JoyMapKeyboardUIData>();
                // A missing list, or one whose length is not exactly four, is replaced with D, W,
                // A, S in the config itself. The length check keeps pos inside 0..3 for the
                // dictionary lookups below.
                if (this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList == null || this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList.Count != 4)
                {
                    this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList = new List<string>() { "D", "W", "A", "S" };
                }
                if (this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList == null || this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList.Count != 4)
                {
                    this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList = new List<string>() { "D", "W", "A", "S" };
                }
                // Index order right, up, left, down matches the order of MapKeyboardList entries.
                var leftkeymapmapping = new Dictionary<int, string>() { { 0, "lright" }, { 1, "lup" }, { 2, "lleft" }, { 3, "ldown" } };
                var rightkeymapmapping = new Dictionary<int, string>() { { 0, "rright" }, { 1, "rup" }, { 2, "rleft" }, { 3, "rdown" } };
                int pos = 0;
                foreach (var key in this.SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList)
                {
                    var ui = new JoyMapKeyboardUIData();
                    ui.Keyboard = key;
                    // Example: the second left entry "W" gets map_lup_off.svg for its direction
                    // and W_off.svg for its key image.
                    ui.ShowRes = "/Assets/Resources/product/common/mapkey/map_" + leftkeymapmapping[pos] + "_off.svg";
                    ui.MapShowRes = $"/Assets/Resources/product/common/keymou/key/{key}_off.svg";
                    this.LeftJoyKeys.Add(ui);
                    pos++;
                }
                pos = 0;
                foreach (var key in this.SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList)
                {
                    var ui = new JoyMapKeyboardUIData();
                    ui.Keyboard = key;
                    ui.ShowRes = "/Assets/Resources/product/common/mapkey/map_" + rightkeymapmapping[pos] + "_off.svg";
                    ui.MapShowRes = "/Assets/Resources/product/common/keymou/key/" + key + "_off.svg";
                    this.RightJoyKeys.Add(ui);
                    pos++;
                }
            }
            catch (Exception ex)
            {
                // Logs locally and passes the exception to ALiErrLogUtils.SendLogToServer; the
                // exception is not rethrown.
                FLog.LogException(ex);
                ALiErrLogUtils.SendLogToServer(ex);
            }


        }

        #endregion

        #region 左摇杆

        /// <summary>
        /// 摇杆可拖动切换到自定义
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragCompletedPoint1Command =>
         _DragCompletedPoint1Command ?? (_DragCompletedPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedPoint1Command));
        void ExecuteDragCompletedPoint1Command(DragDeltaEventArgs obj)
        {

        }

        /// <summary>
        /// 摇杆可拖动切换到自定义
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragCompletedCommand =>
            _DragCompletedCommand ?? (_DragCompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedCommand));

        /// <summary>
        /// Delta handlers only set SelectedCurveTypeIndex to 3 in the view model; this completion
        /// step also stores 3 in the left curve's Type in the config.
        /// </summary>
        void ExecuteDragCompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedCurveTypeIndex = 3;
            this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Type = SelectedCurveTypeIndex;
        }


        #endregion

        #region 右摇杆
        /// <summary>
        /// 摇杆可拖动切换到自定义
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragCompletedRightPoint1Command =>
         _DragCompletedRightPoint1Command ?? (_DragCompletedRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedRightPoint1Command));
        void ExecuteDragCompletedRightPoint1Command(DragDeltaEventArgs obj)
        {

        }
        /// <summary>
        /// 摇杆可拖动切换到自定义
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragRightPoint2CompletedCommand =>
            _DragRightPoint2CompletedCommand ?? (_DragRightPoint2CompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragRightPoint2CompletedCommand));

        /// <summary>
        /// Right-stick counterpart: stores 3 in both SelectedRightCurveTypeIndex and the right
        /// curve's Type.
        /// </summary>
        void ExecuteDragRightPoint2CompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedRightCurveTypeIndex = 3;
            this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Type = SelectedRightCurveTypeIndex;
        }

        #endregion






        #region 左摇杆校准坐标

        /// <summary>
        /// 拖动事件
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragDeltaPoint1Command =>
            _DragDeltaPoint1Command ?? (_DragDeltaPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaPoint1Command));

        /// <summary>
        /// Moves the left Point1 by the drag delta and keeps it inside the box formed by
        /// -PointHalf, the floor taken from Line1, and Point2. The config is updated on every
        /// delta, not only when the drag ends.
        /// </summary>
        void ExecuteDragDeltaPoint1Command(DragDeltaEventArgs e)
        {
            double p1x = Point1.X + e.HorizontalChange;
            // Vertical change is subtracted, so dragging upward increases Point1.Y.
            double p1y = Point1.Y - e.VerticalChange;
            if (p1x < -PointHalf)
            {
                p1x = -PointHalf;
            }
            else if (p1x > Point2.X)
            {
                p1x = Point2.X;
            }
            // Each lower bound is tested first, so when it is above Point2.Y the lower bound wins
            // and the else branch does not run.
            if (p1y < JoystickDataConvert.UIMaxMaxValue - (Line1.Y1) - PointHalf)
            {
                p1y = JoystickDataConvert.UIMaxMaxValue - Line1.Y1 - PointHalf;
            }
            else if (p1y > Point2.Y)
            {
                p1y = Point2.Y;
            }
            // The cast applies only to p1x + 15; the rest is integer arithmetic and truncates.
            // Example with RealCalMaxXYValue 300: p1x 20 gives 35*100/300 = 11.
            var intvalueshowX = (int)(p1x + 15) * 100 / RealCalMaxXYValue;//转数据
            // The left zero value is re-read from the config on every call, unlike the right
            // handler, which uses ZeroValueR.
            var intshowzeroValue = JoystickDataConvert.GamepadToShowData(this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero);
            // Snaps back onto the zero line when at or below it. Continuing the example with zero
            // 15: p1x becomes 15*300/100 - 15 = 30.
            if (intvalueshowX <= intshowzeroValue)
            {
                intvalueshowX = intshowzeroValue;
                p1x = (intvalueshowX * RealCalMaxXYValue) / 100 - 15;
            }
            Point1.X = p1x;
            Point1.Y = p1y;
            // The config stores the truncated integer UI position converted to gamepad units.
            this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)Point1.X);
            this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
            // Keeps the app-wide selected config on the edited config after each step.
            App.SelGameConfig.Config = this.SelGameConfig.Config;
            SelectedCurveTypeIndex = 3;
            // RefreshLine runs after the point has moved, so the lines follow the new position.
            RefreshLine();
            UpdateJoyShowPoint(Point1);
            IsToolTipVisible = true;
        }
        /// <summary>
        /// 拖动事件
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint1Command =>
            _DragDeltaRightPoint1Command ?? (_DragDeltaRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint1Command));

        /// <summary>
        /// Right-stick version of the Point1 drag, bounded by RPoint2 and RLine1.
        /// </summary>
        void ExecuteDragDeltaRightPoint1Command(DragDeltaEventArgs e)
        {
            double p1x = RPoint1.X + e.HorizontalChange;
            double p1y = RPoint1.Y - e.VerticalChange;
            if (p1x < -PointHalf)
            {
                p1x = -PointHalf;
            }
            else if (p1x > RPoint2.X)
            {
                p1x = RPoint2.X;
            }
            if (p1y < JoystickDataConvert.UIMaxMaxValue - (RLine1.Y1) - PointHalf)
            {
                p1y = JoystickDataConvert.UIMaxMaxValue - RLine1.Y1 - PointHalf;
            }
            else if (p1y > RPoint2.Y)
            {
                p1y = RPoint2.Y;
            }
            var intvalueshowX = (int)(p1x + 15) * 100 / RealCalMaxXYValue;
            // Compares against ZeroValueR, which InitJSUIConfigData sets through _zeroValueR,
            // rather than re-reading the right curve's Zero.
            if (intvalueshowX <= ZeroValueR)
            {
                intvalueshowX = (int)ZeroValueR;
                p1x = (intvalueshowX * RealCalMaxXYValue) / 100 - 15;
            }
            RPoint1.X = p1x;
            RPoint1.Y = p1y;
            this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_X = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
            this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point0_Y = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
            App.SelGameConfig.Config = this.SelGameConfig.Config;
            SelectedRightCurveTypeIndex = 3;
            refreshLineR();
            UpdateJoyShowPoint(RPoint1);
            IsToolTipVisible = true;
        }
        /// <summary>
        /// ShowPoint.X/Y use the same truncating formula as the drag handlers. RevX/RevY place the
        /// label 20 units away from the point, chosen by the point's quadrant around 127.
        /// </summary>
        public void UpdateJoyShowPoint(DraggablePointViewModel point)
        {
            ShowPoint.X = (int)(point.X + 15) * 100 / RealCalMaxXYValue;
            ShowPoint.Y = (int)(point.Y + 15) * 100 / RealCalMaxXYValue;
            int devalueX = (int)point.X - 127;
            int devalueY = (int)point.Y - 127;
            // Points above 127 on both axes shift the label by -20 and -20.
            if (devalueX > 0 && devalueY > 0)
            {
                ShowPoint.RevX = (int)point.X - 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (devalueX < 0 && devalueY > 0)
            {
                ShowPoint.RevX = (int)point.X + 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (devalueX < 0 && devalueY < 0)
            {
                ShowPoint.RevX = (int)point.X + 20;
                ShowPoint.RevY = (int)point.Y - 20;
            }
            else if (devalueX > 0 && devalueY < 0)
            {
                ShowPoint.RevX = (int)point.X - 20;
                ShowPoint.RevY = (int)point.Y + 20;
            }
        }

        /// <summary>
        /// A change raises notifications for the four drag command properties and for ShowPoint
        /// itself. It runs only when a different PointModel instance is assigned;
        /// UpdateJoyShowPoint changes members of the current instance and does not pass through
        /// this setter.
        /// </summary>
        public DraggablePointViewModel.PointModel ShowPoint
        { get => showPoint; set { if (Equals(showPoint, value)) return; showPoint = value; OnPropertyChanged(nameof(DragDeltaPoint1Command)); OnPropertyChanged(nameof(DragDeltaRightPoint1Command)); OnPropertyChanged(nameof(DragDeltaCommand)); OnPropertyChanged(nameof(DragDeltaRightPoint2Command)); RaisePropertyChanged(); } }
        #endregion

        #region 左摇杆校准区间

        /// <summary>
        /// 拖动事件
        /// </summary>

        /// <summary>
        /// 拖动事件
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragDeltaCommand =>
            _DragDeltaCommand ?? (_DragDeltaCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaCommand));

        /// <summary>
        /// Moves the left Point2 and keeps it between Point1 and an edge-based limit, so together
        /// with the Point1 handler the order Point1 ≤ Point2 holds on both axes.
        /// </summary>
        void ExecuteDragDeltaCommand(DragDeltaEventArgs e)
        {
            double p2x = Point2.X + e.HorizontalChange;
            double p2y = Point2.Y - e.VerticalChange;
            //小于1=》100-《真实边缘》uiValue
            int zone = _joyEdge >= 0 ? 100 - _joyEdge : 100;
            int MaxX = JoystickDataConvert.ShowDataToUiData(zone);
            // If Point1 lies beyond MaxX, the Point1 bound is applied and MaxX is not checked.
            if (p2x < Point1.X)
            {
                p2x = Point1.X;
            }
            else if (p2x > MaxX)
            {
                p2x = MaxX;
            }
            if (p2y < Point1.Y)
            {
                p2y = Point1.Y;
            }
            else if (p2y > JoystickDataConvert.UIMaxMaxValue - (PointHalf) - Line3.Y2)
            {
                p2y = JoystickDataConvert.UIMaxMaxValue - (PointHalf) - Line3.Y2;
            }
            // Both logs are debug output only and do not affect the result.
            FLog.d($"value1:{p2y + PointHalf}_value2:{JoystickDataConvert.UIMaxMaxValue - PointHalf - Line3.Y2}");
            Point2.X = p2x;
            Point2.Y = p2y;
            FLog.d("Point2.X:" + Point2.X + $"___Point2.Y:{Point2.Y}");
            // Stores the point in the curve's Point1_X/Y fields; the view's Point2 maps to the
            // config's Point1 and the view's Point1 to Point0.
            this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)Point2.X);
            this.SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)Point2.Y);

            App.SelGameConfig.Config = this.SelGameConfig.Config;

            // Sets the view-model index for each delta; the config's Curve.Type is written by
            // DragCompletedCommand.
            SelectedCurveTypeIndex = 3;
            RefreshLine();
            UpdateJoyShowPoint(Point2);
            IsToolTipVisible = true;
        }


        /// <summary>
        /// 拖动事件
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint2Command =>
            _DragDeltaRightPoint2Command ?? (_DragDeltaRightPoint2Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint2Command));

        /// <summary>
        /// Right-stick version of the Point2 drag, bounded by the right edge value. Its upper
        /// limit comes from the right stick's RLine3.
        /// </summary>
        void ExecuteDragDeltaRightPoint2Command(DragDeltaEventArgs e)
        {
            // The vertical delta is subtracted so that dragging up raises RPoint2.Y, as on the
            // left side.
            double p2x = RPoint2.X + e.HorizontalChange;
            double p2y = RPoint2.Y - e.VerticalChange;
            // Example: a right edge of 20 gives zone 80, so RPoint2.X stops at the UI position of
            // 80.
            int zone = _joyEdgeR >= 0 ? 100 - _joyEdgeR : 100;
            int MaxX = JoystickDataConvert.ShowDataToUiData(zone);
            if (p2x < RPoint1.X)
            {
                p2x = RPoint1.X;
            }
            else if (p2x > MaxX)
            {
                p2x = MaxX;
            }
            // RPoint1 bounds are checked first and win if they conflict with the RLine3 ceiling.
            if (p2y < RPoint1.Y)
            {
                p2y = RPoint1.Y;
            }
            else if (p2y > JoystickDataConvert.UIMaxMaxValue - (PointHalf) - RLine3.Y2)
            {
                p2y = JoystickDataConvert.UIMaxMaxValue - (PointHalf) - RLine3.Y2;
            }
            RPoint2.X = p2x;
            RPoint2.Y = p2y;
            // Every delta rewrites the right curve's Point1 values and then assigns the config to
            // App.SelGameConfig.
            this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_X = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
            this.SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Point1_Y = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);

            App.SelGameConfig.Config = this.SelGameConfig.Config;

            SelectedRightCurveTypeIndex = 3;
            refreshLineR();
            UpdateJoyShowPoint(RPoint2);
            IsToolTipVisible = true;
        }


        /// <summary>
        /// Created on first access and reused afterwards, like every other command here.
        /// </summary>
        public DelegateCommand<object> AdjustCurveCommand =>
            _AdjustCurveCommand ?? (_AdjustCurveCommand = new DelegateCommand<object>(ExecuteAdjustCurveCommand));

        #endregion
    }
}
