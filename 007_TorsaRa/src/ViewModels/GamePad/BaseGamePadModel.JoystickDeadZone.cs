/*
 * Handles the joystick dead-zone editing and related gamepad settings of the gamepad view model.
 * Setting a dead-zone value writes it into the selected config's stick curve. It then rescales
 * that stick's two key points, clamps them into the UI range and recomputes the curve's
 * interpolation data. Drag-completed commands and the keyboard capture hook write UI state back
 * into SelGameConfig and persist it through _configManager. Other methods build mapping option
 * lists, set up motion-sensing UI state, capture a key for joystick key mapping, and subscribe or
 * unsubscribe from gamepad data and config RandomId events. InitDataMotion must run before
 * InitMotionUIConfigData, and SetIDeviceOperateData and RemoveIDeviceOperateData are meant to be
 * used as a pair.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using TorsaRa.Common.DataManager;
using Prism.Commands;
using TorsaRa.Common.Constant;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using TorsaRa.Common.Lib;
using System.Runtime.InteropServices;
using TorsaRa.Common.Utils;
using TorsaRa.Common;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using TorsaRa.Common.Services;
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Model.UI;
using System.Windows.Media.Animation;
using TorsaRa.Common.Event;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Database;

namespace TorsaRa.ViewModels.GamePad
{
    /**
  * 手柄公共数据&方法
  */
    public partial class BaseGamePadModel : NavigationViewModel, Config.IDeviceOperateData
    {


        /// <summary>
        /// Left stick dead-zone center, in show-data units. Setting it changes the stored curve and
        /// the drawn key points as well as the field.
        /// </summary>
        public double ZeroValueL
        {
            get { return _zeroValueL; }
            set
            {
                // An equal value, or no selected config, returns before anything is stored. In the
                // second case the field keeps its old value.
                if (_zeroValueL == value) return;
                //普通版的空间，只有配置是无锁定的时候才能拖动
                if (SelGameConfig == null) return;
                _zeroValueL = value;
                // These notifications make bindings to the curve-editing commands read those
                // properties again after the dead zone changes.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaPoint1Command)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AdjustCurveCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AdjustRightCurveCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JoyZoneEdgeCompletedCmd)));

                // 摇杆死区
                SelGameConfig.Config.JoyMapping.LeftJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);

                // The value is truncated to int here. For example, 12.7 moves the key points as if
                // it were 12, while the curve's Zero above was converted from the unrounded value.
                UpdatePointByZeroEdge(true, (int)_zeroValueL, _joyEdge);

                // Any positive dead zone forces the left curve type selection to index 3. A zero
                // value leaves the current selection unchanged.
                if (_zeroValueL > 0)
                {
                    SelectedCurveTypeIndex = 3;
                }
                // Unlike ZeroValueR, the change notification for this property is raised only
                // after the points and curve data have been updated.
                RaisePropertyChanged(nameof(ZeroValueL));
            }
        }

        /// <summary>
        /// 根据死区角度更新关键点
        /// </summary>
        /// <param name="isLeft">是否是左手柄,是传true</param>
        private void UpdatePointByZeroEdge(bool isLeft, int zeroCenter, int zeroEdge)
        {
            // With no config or no Config object, nothing is moved and no curve data is
            // recomputed.
            if (SelGameConfig?.Config == null) return;

            // Key points are stored in gamepad units and converted to show-data units before
            // rescaling. The results are later converted again to UI units.
            var curve = isLeft ? SelGameConfig.Config.JoyMapping.LeftJoystic.Curve : SelGameConfig.Config.JoyMapping.RightJoystic.Curve;
            // 计算func
            var (point0X, point1X) = CalculateNewPoints(
                JoystickDataConvert.GamepadToShowData(curve.Point0_X),
                JoystickDataConvert.GamepadToShowData(curve.Point1_X),
                zeroCenter,
                zeroEdge);

            // Y coordinates get the negated center and edge. For positive inputs both clamp to 0
            // in CalculateNewPoints, so Y is scaled over the full 0–100 span and comes back equal
            // to the stored value, apart from float truncation.
            var (point0Y, point1Y) = CalculateNewPoints(
                JoystickDataConvert.GamepadToShowData(curve.Point0_Y),
                JoystickDataConvert.GamepadToShowData(curve.Point1_Y),
                -zeroCenter,
                -zeroEdge);

            // 更新points 并刷新页面显示曲线上的点
            UpdateJoystickPoints(isLeft, point0X, point0Y, point1X, point1Y, zeroCenter, zeroEdge);
            // 更新差值串
            CalculateCurvePoints(curve, isLeft);
        }

        /// <summary>
        /// 根据死区方向和角度计算函数
        /// </summary>
        private (int, int) CalculateNewPoints(int point0, int point1, int zeroCenter, int zeroEdge)
        {
            // Points are turned into fractions of 100 so they can be remapped into the band left
            // between the dead-zone center and the edge.
            var P0 = point0 / 100.0f;
            var P1 = point1 / 100.0f;

            var P00 = (int)point0;
            var P10 = (int)point1;
            // When both values are zero, the points are returned unchanged and the float path is
            // skipped.
            if (zeroCenter != 0 || zeroEdge != 0)
            {
                // Negative center or edge values count as 0. Example: point0=30, point1=70,
                // zeroCenter=10, zeroEdge=20 gives a band of 100-20-10=70, so P00=10+0.3*70=31 and
                // P10=10+0.7*70=59.
                P00 = (int)((zeroCenter > 0 ? zeroCenter : 0) + P0 * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
                P10 = (int)((zeroCenter > 0 ? zeroCenter : 0) + P1 * (100 - (zeroEdge > 0 ? zeroEdge : 0) - (zeroCenter > 0 ? zeroCenter : 0)));
            }
            return (P00, P10);
        }

        /// <summary>
        /// 更新关键点  表盘和曲线上的点
        /// </summary>
        private void UpdateJoystickPoints(bool isLeft, int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge)
        {
            if (isLeft)
            {
                UpdateLeftJoystickPoints(point0X, point0Y, point1X, point1Y, zeroCenter, zeroEdge);
            }
            else
            {
                UpdateRightJoystickPoints(point0X, point0Y, point1X, point1Y, zeroCenter, zeroEdge);
            }
        }

        /// <summary>
        /// Converts the rescaled left-stick points to UI coordinates, fits them into the dial's
        /// range and redraws the line.
        /// </summary>
        private void UpdateLeftJoystickPoints(int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge)
        {
            ShowJoyEdgeL = JoystickDataConvert.ShowDataToUiData(_joyEdge, isUiLeft: false);
            // A positive edge shortens the X range for the second point. For example, if
            // RealMaxXYValue were 200 and ShowJoyEdgeL were 20, Point2.X could reach only 180. A
            // negative edge leaves the full range.
            int effectiveMaxXYValue = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeL);
            int zeroCenterData = JoystickDataConvert.ShowDataToUiData(zeroCenter, isUiLeft: false);

            // The first point may use the full range on both axes.
            Point1.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0X), MinXYValue, RealMaxXYValue);
            Point1.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0Y), MinXYValue, RealMaxXYValue);
            // The second point is clamped to start at the first point, which keeps the curve from
            // running backwards. Only its X coordinate is limited by the edge.
            Point2.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1X), (int)Point1.X, effectiveMaxXYValue);
            Point2.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1Y), (int)Point1.Y, RealMaxXYValue);

            if (Point1.X > Point2.X) Point1.X = Point2.X;
            RefreshLine();
        }

        /// <summary>
        /// Right-stick counterpart of UpdateLeftJoystickPoints, working on RPoint1/RPoint2 and the
        /// right edge.
        /// </summary>
        private void UpdateRightJoystickPoints(int point0X, int point0Y, int point1X, int point1Y, int zeroCenter, int zeroEdge)
        {
            ShowJoyEdgeR = JoystickDataConvert.ShowDataToUiData(_joyEdgeR, isUiLeft: false);
            int effectiveMaxXYValue = Math.Min(RealMaxXYValue, RealMaxXYValue - ShowJoyEdgeR);
            int zeroCenterData = JoystickDataConvert.ShowDataToUiData(zeroCenter, isUiLeft: false);

            RPoint1.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0X), MinXYValue, RealMaxXYValue);
            RPoint1.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point0Y), MinXYValue, RealMaxXYValue);
            RPoint2.X = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1X), (int)RPoint1.X, effectiveMaxXYValue);
            RPoint2.Y = ClampToRange(JoystickDataConvert.ShowDataToUiData(point1Y), (int)RPoint1.Y, RealMaxXYValue);

            if (RPoint1.X > RPoint2.X) RPoint1.X = RPoint2.X;
            refreshLineR();
        }

        /// <summary>
        /// 将值限制在指定范围内
        /// </summary>
        private int ClampToRange(int value, int min, int max)
        {
            // If min is greater than max, min wins. For example, value 5 with min 10 and max 8
            // gives Max(10, 5) = 10.
            return Math.Max(min, Math.Min(value, max));
        }

        /// <summary>
        /// Right stick dead-zone center, handled like ZeroValueL but with the right stick's curve,
        /// edge, points and commands.
        /// </summary>
        public double ZeroValueR
        {
            get { return _zeroValueR; }
            set
            {
                if (_zeroValueR == value) return;
                //普通版的空间，只有配置是无锁定的时候才能拖动
                if (SelGameConfig == null) return;

                _zeroValueR = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SubCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRightPoint1Command)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DragDeltaRightPoint2Command)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AdjustCurveCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AdjustRightCurveCommand)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(JoyZoneEdgeCompletedCmd)));
                SelGameConfig.Config.JoyMapping.RightJoystic.Curve.Zero = JoystickDataConvert.ShowDataToGamepadData(value);
                RaisePropertyChanged(nameof(ZeroValueR));
                // Here the property change notification is raised before the points are moved, so
                // a listener reacting to ZeroValueR still sees the old points.
                UpdatePointByZeroEdge(false, (int)_zeroValueR, _joyEdgeR);
                if (_zeroValueR > 0)
                {
                    SelectedRightCurveTypeIndex = 3;
                }

            }
        }

        /// <summary>
        /// Becoming visible swaps the shared JoystickBgPic to the left-stick background. This reads
        /// UniqueData.SelFDGDeviceInfo.ResName, so a selected device must be set.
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
                    // Only the switch to true changes the picture. Hiding the panel keeps whatever
                    // background is there.
                    if (_isShowLeft) JoystickBgPic = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + "/joystick_bg.jpg";
                    RaisePropertyChanged(nameof(IsShowLeft));
                }
            }
        }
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
                    if (_isShowRight) JoystickBgPic = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + "/joystick_bg_r.jpg";
                    RaisePropertyChanged(nameof(IsShowRight));
                }
            }
        }

        /// <summary>
        /// The command is created lazily on first access and then reused.
        /// </summary>
        public DelegateCommand<string> GoJoyNav => _GoJoyNav ?? (_GoJoyNav = new DelegateCommand<string>(ExecuteGoJoyNav));


        private void ExecuteGoJoyNav(string param)
        {
            // "0" selects the left panel. Any other value, including null, selects the right one.
            // The panel that becomes visible is the one that sets the background, because hiding
            // never changes it.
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

        public DelegateCommand<string> SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand<string>(ExecuteSliderDragCompletedCommand));
        private void ExecuteSliderDragCompletedCommand(string param)
        {

            // Saves the whole selected config after a slider drag. If no config manager exists,
            // nothing is saved but the tooltip is still hidden.
            _configManager?.UpdateConfig(SelGameConfig);

            IsToolTipVisible = false;
        }

        public DelegateCommand<string> PointSliderDragCompletedCommand => _PointSliderDragCompletedCommand ?? (_PointSliderDragCompletedCommand = new DelegateCommand<string>(ExecutePointSliderDragCompletedCommand));
        /// <summary>
        /// Finishes a key-point drag: either recomputes both curves or copies one stick's dragged
        /// UI points into its curve, then saves.
        /// </summary>
        private void ExecutePointSliderDragCompletedCommand(string param)
        {
            // Devices supporting the V31 config build interpolation data for both sticks straight
            // from their curves, so the param is not consulted on that path.
            bool isSupportV31 = GamePadVersionUtils.IsSupportV31Config(UniqueData.SelFDGDeviceInfo);
            if (isSupportV31)
            {
                //不使用关键点，直接计算差值串
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.LeftJoystic.Curve, true);
                CalculateCurvePoints(SelGameConfig.Config.JoyMapping.RightJoystic.Curve, false);
            }
            else
            {
                //使用关键点 计算差值串
                JoyStickCurve cur;
                // Only the exact string "ZeroValueR" selects the right stick. Anything else writes
                // the left stick's points.
                if (param == "ZeroValueR")
                {
                    cur = SelGameConfig.Config.JoyMapping.RightJoystic.Curve;
                    cur.Point0_X = JoystickDataConvert.UIToGamepadData((int)RPoint1.X);
                    cur.Point0_Y = JoystickDataConvert.UIToGamepadData((int)RPoint1.Y);
                    cur.Point1_X = JoystickDataConvert.UIToGamepadData((int)RPoint2.X);
                    cur.Point1_Y = JoystickDataConvert.UIToGamepadData((int)RPoint2.Y);
                }
                else
                {
                    cur = SelGameConfig.Config.JoyMapping.LeftJoystic.Curve;
                    cur.Point0_X = JoystickDataConvert.UIToGamepadData((int)Point1.X);
                    cur.Point0_Y = JoystickDataConvert.UIToGamepadData((int)Point1.Y);
                    cur.Point1_X = JoystickDataConvert.UIToGamepadData((int)Point2.X);
                    cur.Point1_Y = JoystickDataConvert.UIToGamepadData((int)Point2.Y);
                }
            }
            // On the non-V31 path only the key points are updated here, and the save runs after
            // them.
            _configManager?.UpdateConfig(SelGameConfig);
            IsToolTipVisible = false;
        }
        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public bool IsToolTipVisible { get => _isToolTipVisible; set { if (_isToolTipVisible != value) { _isToolTipVisible = value; RaisePropertyChanged(nameof(IsToolTipVisible)); } } }
        /// <summary>
        /// Fills the stick-mapping option lists for the dropdowns.
        /// </summary>
        public void InitDataJoystick()
        {
            // The Ids are 0, 2 and 3, so for the last two entries list position and Id differ.
            if (UniqueData.PageMode == "local")
            {
                // Local page mode offers stick, button and mouse mapping. Any other page mode
                // offers only the stick entry, as its comment notes.
                JoystickMapList = new ObservableCollection<JoystickMapTypeDto>
                {
                    new JoystickMapTypeDto{Id= 0,TypeName=StrResources.Joystick_Leftjoystick},
                    new JoystickMapTypeDto{Id= 2,TypeName=StrResources.Joystick_Button},
                    new JoystickMapTypeDto{Id= 3,TypeName=StrResources.Joystick_Mouse},
                };
                RightJoystickMapList = new ObservableCollection<JoystickMapTypeDto>
                {
                    new JoystickMapTypeDto{Id= 0,TypeName=StrResources.Joystick_Rightjoystick},
                    new JoystickMapTypeDto{Id= 2,TypeName=StrResources.Joystick_Button},
                    new JoystickMapTypeDto{Id= 3,TypeName=StrResources.Joystick_Mouse},
                };
            }
            else
            {
                //不支持软摇杆
                JoystickMapList = new ObservableCollection<JoystickMapTypeDto>
                {
                    new JoystickMapTypeDto{Id= 0,TypeName=StrResources.Joystick_Leftjoystick},
                };
                RightJoystickMapList = new ObservableCollection<JoystickMapTypeDto>
                {
                    new JoystickMapTypeDto{Id= 0,TypeName=StrResources.Joystick_Rightjoystick},
                };
            }

        }
        /// <summary>
        /// Builds the motion-sensing option lists. It must run before InitMotionUIConfigData, which
        /// looks up entries in MotionOpenTypeList.
        /// </summary>
        public void InitDataMotion()
        {
            MotionTypeList = new ObservableCollection<MotionTypeDto>
            {
              new MotionTypeDto { Id = 0, TypeName = StrResources.Sensing_Shoot },
              new MotionTypeDto { Id = 1, TypeName = StrResources.Sensing_Racing },
            };

            // The mouse entry (Id 3) is added to MotionMapTypeList only when the device supports
            // keyboard/mouse functions.
            IsSupportMotionMouseFunc = GamePadVersionUtils.IsSupportKbMou(UniqueData.SelFDGDeviceInfo);
            if (IsSupportMotionMouseFunc)
            {
                MotionMapTypeList = new ObservableCollection<MotionMapTypeDto>
                {
                    new MotionMapTypeDto { Id = 0, TypeName = StrResources.Close },
                    new MotionMapTypeDto { Id = 1, TypeName = StrResources.Joystick_Leftjoystick },
                    new MotionMapTypeDto { Id = 2, TypeName = StrResources.Joystick_Rightjoystick },
                    new MotionMapTypeDto { Id = 3, TypeName = StrResources.Joystick_Mouse },
                };
            }
            else
            {
                MotionMapTypeList = new ObservableCollection<MotionMapTypeDto>
                {
                    new MotionMapTypeDto { Id = 0, TypeName = StrResources.Close },
                    new MotionMapTypeDto { Id = 1, TypeName = StrResources.Joystick_Leftjoystick },
                    new MotionMapTypeDto { Id = 2, TypeName = StrResources.Joystick_Rightjoystick },
                };
            }
            SaicheMotionMapTypeList = new ObservableCollection<MotionMapTypeDto>
            {
                new MotionMapTypeDto { Id = 0, TypeName = StrResources.Close },
                new MotionMapTypeDto { Id = 1, TypeName = StrResources.Joystick_Leftjoystick },
                new MotionMapTypeDto { Id = 2, TypeName = StrResources.Joystick_Rightjoystick },
            };
                // These Ids 0 and 1 are the values matched against MotionMapping.OpenMapMethod
                // when the UI is restored.
                MotionOpenTypeList = new ObservableCollection<MotionOpenTypeDto>
            {
              new MotionOpenTypeDto { Id = 0, TypeName = StrResources.Sensing_Press },
              new MotionOpenTypeDto { Id = 1, TypeName = StrResources.Sensing_Hold },
            };


}

/// <summary>
/// Restores the motion-sensing UI state from the selected config's MotionMapping.
/// </summary>
public void InitMotionUIConfigData()
        {
            // Any exception, such as a null config or MotionOpenTypeList not built yet, skips the
            // remaining steps with no error shown.
            try
            {
                // If no list entry has this Id, the selected open type becomes null.
                int OpenType = SelGameConfig.Config.MotionMapping.OpenMapMethod;
                SelectedMotionOpenType = MotionOpenTypeList.FirstOrDefault(item => item.Id == OpenType);
                SelGameConfig.Config.MotionMapping.OpenKey = GamepadKey.GetGamePadKeyName(SelGameConfig.Config.MotionMapping.OpenKeyId);
                // Key names come from the stored key Ids, and each name picks the "off" image
                // under the current device's resource folder.
                string OpenKeyResUrl = $"/Assets/Resources/product/{resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKey}_off.svg";
                SelGameConfig.Config.MotionMapping.OpenKeyRes = OpenKeyResUrl;

                SelGameConfig.Config.MotionMapping.OpenKeyExt = GamepadKey.GetGamePadKeyName(SelGameConfig.Config.MotionMapping.OpenKeyExtId);
                string OpenKeyExtResUrl = $"/Assets/Resources/product/{resName}/mapkey/map_{SelGameConfig.Config.MotionMapping.OpenKeyExt}_off.svg";
                SelGameConfig.Config.MotionMapping.OpenKeyExtRes = OpenKeyExtResUrl;

                SelectedMotionTypeIndex = SelGameConfig.Config.MotionMapping.Mode;
                // Method 0 hides the extra-key button and 1 shows it. Any other value leaves
                // IsShowExtButton as it was.
                if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 0)
                {
                    //单击模式
                    IsShowExtButton = false;
                }
                else if (SelGameConfig.Config.MotionMapping.OpenMapMethod == 1)
                {
                    //双击模式
                    IsShowExtButton = true;
                }

                // MapType 3 shows the local content panel. Every other map type shows the gamepad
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

                MotionBgPic = "/Assets/Resources/product/" + resName + "/motion_bg.jpg";
            }
            catch (Exception)
            {
            }
        }

        public DelegateCommand<string> OpenKeySettingCommand => _OpenKeySettingCommand ?? (_OpenKeySettingCommand = new DelegateCommand<string>(ExecuteOpenKeySettingCommand));

        /// <summary>
        /// Starts listening for a gamepad key to use as the motion open key. The type is "0" for
        /// the first key and "1" for the extra key.
        /// </summary>
        public void ExecuteOpenKeySettingCommand(string type)
        {
            // Only one capture may run at a time. IsStartListing stays true until
            // RemoveIDeviceOperateData runs.
            if (IsStartListing) return;
            // Clearing the key image blanks the slot while waiting. Other type values keep the
            // previous CurrentListenType but still start listening.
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
            // Removing first unsubscribes any existing handler, so the following subscribe does
            // not register OnReceiveData twice.
            RemoveIDeviceOperateData();
            SetIDeviceOperateData();
        }


        public DelegateCommand<JoyMapKeyboardUIData> JoyKeySettingCommand => _JoyKeySettingCommand ?? (_JoyKeySettingCommand = new DelegateCommand<JoyMapKeyboardUIData>(ExecuteJoyKeySettingCommand));

        /// <summary>
        /// Marks the clicked joystick key slot as selected and installs keyboard and mouse hooks to
        /// capture the next key press for it.
        /// </summary>
        public void ExecuteJoyKeySettingCommand(JoyMapKeyboardUIData type)
        {
            // Only one slot is selected at a time. The previous slot is deselected before the new
            // one takes over. A null argument would throw at the IsSelected assignment.
            if (CurrentJoyKey != null)
            {
                //将之前点击游戏按键按钮 的状态变为初始状态
                CurrentJoyKey.IsSelected = false;
            }
            //设置游戏按键按钮为当前按钮
            CurrentJoyKey = type;
            //设置为选中状态
            CurrentJoyKey.IsSelected = true;
            KMHook.InsertHook(keyboardHookCallback, mouseHookCallback);
        }

        /// <summary>
        /// Low-level keyboard hook: on key release it assigns the released key to CurrentJoyKey,
        /// removes the hook and saves both sticks' key lists.
        /// </summary>
        private int keyboardHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            if (CurrentJoyKey == null)
            {
                return 0;
            }
            // A negative code is passed on to the next hook without being examined, as the
            // low-level hook convention requires.
            if (code < 0)
            {
                return KMHook.CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }
            // lParam is read as the low-level keyboard structure to get the virtual-key code.
            KMHook.Keyboard_LL_Hook_Data obj = (KMHook.Keyboard_LL_Hook_Data)Marshal.PtrToStructure(lParam, typeof(KMHook.Keyboard_LL_Hook_Data));
            var mainKey = wParam.ToInt32();
            // Key-down events are ignored, so a key is assigned only when it is released.
            if (mainKey == KMHook.KM_MESSAGE_TYPE.WM_KEYDOWN || mainKey == KMHook.KM_MESSAGE_TYPE.WM_SYSKEYDOWN)
            {
                //按下
            }
            else if (mainKey == KMHook.KM_MESSAGE_TYPE.WM_KEYUP || mainKey == KMHook.KM_MESSAGE_TYPE.WM_SYSKEYUP)
            {
                //松开 
                var keyboardName = VKMResources.GetKeyName(obj.vkCode);
                FLog.d("khd.vkCode:" + obj.vkCode.ToString("X2") + "  KeyName:" + keyboardName);
                // An unrecognized key leaves the hook installed and the slot selected, so the user
                // can press another key.
                if (keyboardName.ToLower() == "unknow") return 0;
                string mapKeyResources = "/Assets/Resources/product/common/keymou/key/" + keyboardName + "_OFF.svg";
                CurrentJoyKey.Keyboard = keyboardName;
                CurrentJoyKey.MapShowRes = mapKeyResources;
                CurrentJoyKey.IsSelected = false;
                FLog.d(obj.vkCode.ToString("X2") + "mapKeyResources:" + mapKeyResources);
                // The hook is removed after the first recognized key, ending the capture.
                // CurrentJoyKey keeps pointing at the slot just assigned.
                KMHook.RemoveHook();
                //保存数据
                SelGameConfig.Config.JoyMapping.LeftJoystic.Config.MapKeyboardList = LeftJoyKeys.Select(item => item.Keyboard).ToList();
                SelGameConfig.Config.JoyMapping.RightJoystic.Config.MapKeyboardList = RightJoyKeys.Select(item => item.Keyboard).ToList();
                _configManager?.UpdateConfig(SelGameConfig);
            }
            return 0;
        }

        /// <summary>
        /// Mouse input is not assigned to key slots. The callback returns 0 for every event.
        /// </summary>
        private int mouseHookCallback(int code, IntPtr wParam, IntPtr lParam)
        {
            return 0;
        }

        /// <summary>
        /// 设置回调接口
        /// </summary>
        /// <param name="iDeviceOperateData"></param>
        public void setIDeviceOperateData(Config.IDeviceOperateData? iDeviceOperateData)
        {
            // Stores the handler that SetDataListenSubscribe subscribes and UnDataListenSubscribe
            // unsubscribes. Passing null clears it.
            mIDeviceOperateData = iDeviceOperateData;
        }

        /// <summary>
        /// 注册监听接口
        /// </summary>
        public void SetDataListenSubscribe()
        {
            FLog.d("BaseGamepadModel SetSubscribe");

            // The native data service is started even when no handler is set, but then no
            // subscription to its events is made.
            GamepadNativeDataService.StartListen();

            if (mIDeviceOperateData != null)
            {
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(mIDeviceOperateData.OnReceiveData);
            }
        }
        /// <summary>
        /// Routes gamepad config RandomId reports to OnReadRandomIdCB.
        /// </summary>
        public void SetSubscribe()
        {
            // Each call adds a subscription, so calling this again would register the callback
            // again.
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadConfigRandomEvent>().Subscribe(OnReadRandomIdCB);
        }
        /// <summary>
        /// 收到的RandomId
        /// </summary>
        /// <param name="randomInfo">手柄上报的配置RandomId</param>
        public async void OnReadRandomIdCB(GamepadRandomConfigReport randomInfo)
        {
            //缓存RandomID:防止高频发送
            if (FlashConfigStatus.IsRandomChangeNotifyByGP == true)
            {
                // The flag works as a gate. It is closed on entry and reopened 200 ms later, and
                // reports arriving while it is closed are dropped.
                FlashConfigStatus.IsRandomChangeNotifyByGP = false;
                FLog.d("OnReadRandomIdCB");
                // Reports for any config other than the selected one are ignored, and the flag
                // is set again after the same 200 ms delay as below.
                if (SelGameConfig.GPCfgId != randomInfo.GamepadConfigId)
                {
                    Task.Delay(200).ContinueWith(t =>
                    {
                        FlashConfigStatus.IsRandomChangeNotifyByGP = true;
                    });
                    return;
                }
                //获取RandomID
                //更新UI
                bool isConsistent = _configManager.ConsistencyService.IsConsistent(randomInfo.RandomId);
                // A RandomId the consistency service accepts means the local config already
                // matches, so nothing is reloaded.
                if (!isConsistent)
                {
                    // ConfigureAwait(false) lets the lines after the await continue without the
                    // captured context, so they may run on a thread-pool thread.
                    ReadTmpGameConfig = await gameConfigDb.ReadGamepadConfigCBAsync(randomInfo.GamepadConfigId).ConfigureAwait(false);
                    if (ReadTmpGameConfig != null)
                    {
                        // Only the Config part of the selected entry is replaced by the stored
                        // copy. A new ConfigManager is then built around the updated entry, and
                        // the UI is refreshed.
                        SelGameConfig.Config = ReadTmpGameConfig.Config;
                        _configManager = new ConfigManager(UniqueData.SelFDGDeviceInfo, SelGameConfig);
                        InitUIData();
                    }
                }
                // Reopens the gate whether or not a reload happened, including when the stored
                // config could not be read.
                Task.Delay(200).ContinueWith(t =>
                {
                    FlashConfigStatus.IsRandomChangeNotifyByGP = true;
                });
            }
            
        }




        /// <summary>
        /// 取消注册监听接口
        /// </summary>
        public void UnDataListenSubscribe()
        {
            FLog.d("BaseGamepadModell UnSetSubscribe  00");
            // Stops the native data service first. The event subscription is then removed using
            // the handler that is still stored.
            GamepadNativeDataService.StopListen();
            // Unsubscribing needs the same handler instance that was subscribed, which is why
            // RemoveIDeviceOperateData calls this before clearing it.
            if (mIDeviceOperateData != null)
            {
                FLog.d("BaseGamepadModel UnSetSubscribe  11");
                //取消之前的数据事件监听
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(mIDeviceOperateData.OnReceiveData);
            }
           
        }
        /// <summary>
        /// 设置IDeviceOperateData
        /// </summary>
        public void SetIDeviceOperateData()
        {
            // The handler must be stored before SetDataListenSubscribe runs. Otherwise the
            // subscription would be skipped.
            IsStartListing = true;
            setIDeviceOperateData(this);
            SetDataListenSubscribe();
        }
        /// <summary>
        /// 移除IDeviceOperateData
        /// </summary>
        public void RemoveIDeviceOperateData()
        {
            // Reverses SetIDeviceOperateData in the opposite order: unsubscribe, clear the
            // handler, then allow a new capture.
            UnDataListenSubscribe();
            setIDeviceOperateData(null);
            IsStartListing = false;
           
        }



    }
}
