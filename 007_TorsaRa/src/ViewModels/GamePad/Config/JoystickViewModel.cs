/*
 * Backs the joystick configuration screen. It loads the selected game profile, draws a
 * three-segment response curve per stick between two draggable control points, and moves a live
 * indicator from raw gamepad bytes. Curve points are converted between profile units (0..127) and
 * canvas pixels (0..250, drawn with a 15 px offset for the button half-width). Each drag clamps
 * the point, writes the converted value into the shared profile object and hands it back to
 * App.SelGameConfig. It also forces the curve type index to 3 and redraws the lines. SetSubscribe
 * and UnSubscribe must be called as a pair around the live stick display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls.Primitives;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Prism.Commands;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// 摇杆
    /// </summary>
    class JoystickViewModel : BaseGamePadModel
    {
        /// <summary>
        /// 手柄遥感中心点
        /// </summary>
        private const int GamepadMaxXYValue = 127;

        /// <summary>
        /// 界面遥感边界
        /// </summary>
        private const int RealMaxXYValue = 235;
        /// <summary>
        /// Full canvas span used when scaling profile values (0..127) to pixels: 64 → 64*250/127 =
        /// 125 in integer arithmetic.
        /// </summary>
        private const int RealCalMaxXYValue = 250;

        /// <summary>
        /// Holds the profile taken from App.SelGameConfig.Config; the drag and add handlers change
        /// its curve fields in place and drag handlers assign it back to App.SelGameConfig.Config.
        /// </summary>
        private AllConfigBean currentGamepadConfig;
        /// <summary>
        /// Besides its own change, the setter raises notifications for the command properties, so
        /// bindings re-read them; the lazily created commands keep returning the same instances.
        /// </summary>
        public AllConfigBean CurrentGPConfig
        {
            get => currentGamepadConfig;
            set
            {
                if (object.Equals(currentGamepadConfig, value)) return;
                currentGamepadConfig = value;
                this.OnPropertyChanged(nameof(AddCommand));
                this.OnPropertyChanged(nameof(AddRightCommand));
                this.OnPropertyChanged(nameof(DragCompletedCommand));
                this.OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                this.OnPropertyChanged(nameof(DragDeltaPoint1Command));
                this.OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                this.OnPropertyChanged(nameof(DragDeltaCommand));
                this.OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                RaisePropertyChanged(nameof(CurrentGPConfig));
            }

        }
        /// <summary>
        /// Single shared instance handed out by getInstance; the constructor still stays callable
        /// directly.
        /// </summary>
        private static JoystickViewModel instance;

        private DelegateCommand<string> _AddCommand;
        private DelegateCommand<string> _AddRightCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragCompletedRightPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragRightPoint2CompletedCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint1Command;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaCommand;
        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint2Command;
        /// <summary>
        /// Raw range used by getUIPosition: a value of 254 maps to MaxUIValue, so 127 maps to the
        /// canvas middle (125).
        /// </summary>
        private int MaxDataValue = 254;
        /// <summary>
        /// Also the canvas height that convertBottom2Top flips against and the far edge that the
        /// upper control points are clamped to.
        /// </summary>
        private int MaxUIValue = 250;    //255 - 5
        private int PointHalf = 15; //按钮宽度的一半

        private ThemeModel themeModel;
        public ThemeModel ThemeModel
        {
            get { return themeModel; }
            set
            {
                if (Object.Equals(themeModel, value)) return;
                themeModel = value;
                RaisePropertyChanged("ThemeModel");
            }
        }

        private List<JoystickMap> joyMapList;
        public List<JoystickMap> JoyMapList
        {
            get { return joyMapList; }
            set
            {
                if (Object.Equals(joyMapList, value)) return;
                joyMapList = value;
                this.OnPropertyChanged(nameof(JoyMapList));
            }
        }

        private int leftJoyY;

        public int LeftJoyY
        {
            get { return leftJoyY; }
            set
            {
                if (leftJoyY == value) return;
                leftJoyY = value;
                this.RaisePropertyChanged("LeftJoyY");
            }
        }

        private int leftJoyX;

        public int LeftJoyX
        {
            get { return leftJoyX; }
            set
            {
                if (leftJoyX == value) return;
                leftJoyX = value;
                this.RaisePropertyChanged("LeftJoyX");
            }
        }

        private int rightJoyY;

        public int RightJoyY
        {
            get { return rightJoyY; }
            set
            {
                if (rightJoyY == value) return;
                rightJoyY = value;
                this.RaisePropertyChanged("RightJoyY");
            }
        }

        private int rightJoyX;

        public int RightJoyX
        {
            get { return rightJoyX; }
            set
            {
                if (rightJoyX == value) return;
                rightJoyX = value;
                this.RaisePropertyChanged("RightJoyX");
            }
        }

        private string _selectedCurveType;

        public string SelectedCurveType
        {
            get { return _selectedCurveType; }
            set
            {
                if (Equals(_selectedCurveType, value)) return;
                _selectedCurveType = value;
                this.RaisePropertyChanged("SelectedCurveType");
            }
        }

        private int _selectedCurveTypeIndex;

        public int SelectedCurveTypeIndex
        {
            get { return _selectedCurveTypeIndex; }
            set
            {
                if (_selectedCurveTypeIndex == value) return;
                _selectedCurveTypeIndex = value;
                this.OnPropertyChanged(nameof(DragCompletedCommand));
                this.RaisePropertyChanged("SelectedCurveTypeIndex");
                // When CurrentGPConfig is set, the left curve type in the profile follows this
                // index every time it changes.
                if (CurrentGPConfig != null)
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type = _selectedCurveTypeIndex;
            }
        }

        private int _selectedRightCurveTypeIndex;

        public int SelectedRightCurveTypeIndex
        {
            get { return _selectedRightCurveTypeIndex; }
            set
            {
                if (_selectedRightCurveTypeIndex == value) return;
                _selectedRightCurveTypeIndex = value;
                this.OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                this.RaisePropertyChanged("SelectedRightCurveTypeIndex");
                // When CurrentGPConfig is set, the right curve type in the profile follows this
                // index every time it changes.
                if (CurrentGPConfig != null)
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type = _selectedRightCurveTypeIndex;
            }
        }

        private string joystickBgPic;

        /// <summary>
        /// 摇杆背景图片
        /// </summary>
        public string JoystickBgPic
        {
            get { return joystickBgPic; }
            set
            {
                if (string.Equals(joystickBgPic, value, StringComparison.Ordinal)) return;
                joystickBgPic = value;
                this.RaisePropertyChanged("JoystickBgPic");
            }
        }

        private bool _isShowLeft;
        public bool IsShowLeft
        {
            get { return _isShowLeft; }
            set
            {
                if (_isShowLeft == value) return;
                _isShowLeft = value;
                this.RaisePropertyChanged("IsShowLeft");
            }
        }

        private bool _isShowRight;
        public bool IsShowRight
        {
            get { return _isShowRight; }
            set
            {
                if (_isShowRight == value) return;
                _isShowRight = value;
                this.RaisePropertyChanged("IsShowRight");
            }
        }
        /// <summary>
        /// Each control point starts at -15, so its centre sits at canvas 0. InitJSData then
        /// overwrites the positions from the profile when one is selected. The theme lines below
        /// require UniqueData.SelFDGDeviceInfo to be set, because ResName is read from it without a
        /// null check.
        /// </summary>
        public JoystickViewModel()
        {
            CurrentGPConfig = App.SelGameConfig?.Config;
            // Point1/Point2 are the lower and upper control points of the left curve;
            // RPoint1/RPoint2 are the same for the right curve.
            Point1 = new DraggablePointViewModel();
            Point1.X = -15;
            Point1.Y = -15;

            Point2 = new DraggablePointViewModel();
            Point2.X = -15;
            Point2.Y = -15;

            RPoint1 = new DraggablePointViewModel();
            RPoint1.X = -15;
            RPoint1.Y = -15;

            RPoint2 = new DraggablePointViewModel();
            RPoint2.X = -15;
            RPoint2.Y = -15;

            InitJSData();

            // Background image path is built from the device's resource folder name; if the device
            // info is null, the folder part becomes empty.
            JoystickBgPic = @"/Assets/Resources/product/" +
                            UniqueData.SelFDGDeviceInfo?.ResName + @"/joystick_bg.jpg";

            if (ThemeModel == null)
            {
                ThemeModel = new ThemeModel();
            }

            // The cast turns the nullable IsIP into a plain bool and throws when no device info is
            // selected. The colour strings get a leading "#" so the device's colour values are
            // used as hex colour text.
            ThemeModel.IsIP = (bool)UniqueData.SelFDGDeviceInfo?.IsIP;
            ThemeModel.ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            ThemeModel.ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            ThemeModel.ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
            ThemeModel.ThemeHomeResource = @"/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + @"/ip_home.png";
            ThemeModel.ThemeTestResource = @"/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + @"/test_bg.png";
        }
        /// <summary>
        /// Lazily creates the instance on first call and reuses it afterwards. The profile is read
        /// at creation and again whenever InitJSData is called.
        /// </summary>
        public static JoystickViewModel getInstance()
        {
            if (instance == null)
            {
                instance = new JoystickViewModel();
            }
            return instance;
        }

        /// <summary>
        /// Starts native gamepad reading and routes each GamePadDataEvent buffer to OnReceiveData;
        /// pair with UnSubscribe when the view goes away.
        /// </summary>
        public void SetSubscribe()
        {
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        /// <summary>
        /// Stops native reading and detaches OnReceiveData from the event, reversing SetSubscribe
        /// in the same two steps.
        /// </summary>
        public void UnSubscribe()
        {
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        /// <summary>
        /// Expects a buffer of at least four bytes: left X, left Y, right X, right Y; a shorter
        /// buffer makes the indexing throw.
        /// </summary>
        public void OnReceiveData(byte[] readBuffer)
        {
            FLog.d("OnReceiveData Joystick View Model");
            // Masking with 0xff widens each byte to an int in 0..255, centred near 128.
            var xl = readBuffer[0] & 0xff;
            var yl = readBuffer[1] & 0xff;
            var xr = readBuffer[2] & 0xff;
            var yr = readBuffer[3] & 0xff;
            // Only the left stick pair drives the on-screen indicator here.
            UpdatePoint(xl, yl);
        }

        //摇杆更新位置
        public void UpdatePoint(int lx, int ly)
        {
            //计算与圆心的距离
            var r = (int)Math.Sqrt(Math.Abs(lx - 128) * Math.Abs(lx - 128) + Math.Abs(ly - 128) * Math.Abs(ly - 128));
            // Distance from the 128 centre is clamped to a circle of radius 127, and readings
            // under 10 are treated as centred (dead zone). For example, lx=255, ly=255 gives r =
            // sqrt(127²+127²) = 179, which is clamped to 127.
            if (r > GamepadMaxXYValue)
            {
                r = GamepadMaxXYValue;
            }
            else if (r < 10)
            {
                r = 0;
            }
            //获取 与X轴正方向的夹角
            var angleRadian = Math.Atan2(128 - ly, lx - 128);
            //计算偏移角度的 X,Y坐标偏移量
            int pianyi_x = (int)(r * Math.Cos(angleRadian));
            // Atan2 uses 128-ly so the angle follows a y-up convention; subtracting pianyi_y below
            // flips it back. Continuing the example, the angle is -45°, giving offsets 89 and -89,
            // so x = y = 216.
            int pianyi_y = (int)(r * Math.Sin(angleRadian));

            // The result lies in 0..254 around the centre 127, matching MaxDataValue so
            // getUIPosition spans the whole canvas.
            var x = GamepadMaxXYValue + pianyi_x;
            var y = GamepadMaxXYValue - pianyi_y;

            // getUIPosition converts to pixels and PointHalf turns the centre into the element's
            // top-left corner. Centred input: 127 → 125 → 110; full deflection: 254 → 250 → 235.
            // LeftJoyY is fed from x and LeftJoyX from y.
            LeftJoyY = getUIPosition(x) - PointHalf;
            LeftJoyX = getUIPosition(y) - PointHalf;
        }

        /// <summary>
        /// Uses the same dead zone and circular clamp as UpdatePoint, but stores the raw-range
        /// result (0..254) in RightJoyX/RightJoyY without pixel scaling or PointHalf offset.
        /// </summary>
        public void updateCicle(int x, int y)
        {
            //计算与圆心的距离
            var r = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));
            if (r > GamepadMaxXYValue)
            {
                r = GamepadMaxXYValue;
            }
            else if (r < 10)
            {
                r = 0;
            }
            //获取 与X轴正方向的夹角
            var angleRadian = Math.Atan2(128 - y, x - 128);
            //计算偏移角度的 X,Y坐标偏移量
            int pianyi_x = (int)(r * Math.Cos(angleRadian));
            int pianyi_y = (int)(r * Math.Sin(angleRadian));

            var nx = GamepadMaxXYValue + pianyi_x;
            var ny = GamepadMaxXYValue - pianyi_y;
            RightJoyX = nx;
            RightJoyY = ny;

            FLog.d("RightJoyX:" + RightJoyX + "    RightJoyY:" + RightJoyY);
        }

        /// <summary>
        /// Integer pixel position for a raw value: 250 * pos / 254, truncated; e.g. 200 → 196.
        /// </summary>
        private int getUIPosition(int pos)
        {
            return (int)(MaxUIValue * ((float)pos / (float)MaxDataValue));
        }

        /// <summary>
        /// Rebuilds the whole screen from App.SelGameConfig: visibility, indicator seeds, stick map
        /// selections, curve type indexes, control point pixels, and the six curve segments. It can
        /// be called again later to pick up a newly selected profile.
        /// </summary>
        public void InitJSData()
        {
            IsShowLeft = true;
            IsShowRight = false;

            CurrentGPConfig = App.SelGameConfig?.Config;

            // Without a profile, only the visibility flags are set; points keep their constructor
            // values, and the line objects are only created past this check.
            if (CurrentGPConfig == null)
            {
                return;
            }

            // Indicator positions are seeded straight from curve values in profile units until
            // live data arrives.
            LeftJoyY = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X;
            LeftJoyX = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y;
            RightJoyY = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X;
            RightJoyX = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y;

            // The selections below are chosen from these two entries by Id, so a stored MapType
            // other than 0 or 1 leaves the selection null.
            JoyMapList = new List<JoystickMap>()
            {
                new () { Id = 0, MapType = 0, Name = "左摇杆" },
                new () { Id = 1, MapType = 1, Name = "右摇杆" }
            };

            // Both map types default to 0, which selects the first entry when a stick has no
            // Config section.
            int LeftJoystickMapType = 0;
            int RightJoystickMapType = 0;
            if (CurrentGPConfig.JoyMapping.LeftJoystic.Config!=null)
            {
                LeftJoystickMapType = CurrentGPConfig.JoyMapping.LeftJoystic.Config.MapType;
            }


            if (CurrentGPConfig.JoyMapping.RightJoystic.Config != null)
            {
                RightJoystickMapType = CurrentGPConfig.JoyMapping.RightJoystic.Config.MapType;
            }
               

            if(CurrentGPConfig.JoyMapping.LeftJoystic.Curve!=null)
            {
                // Writing the backing field skips the setter, so no change notification is raised
                // and the profile type is not written back. The right index below goes through its
                // setter instead.
                _selectedCurveTypeIndex= CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type;
            }


            if (CurrentGPConfig.JoyMapping.RightJoystic.Curve != null)
            {
                SelectedRightCurveTypeIndex= CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type;
            }

            // Matches the stored map type against entry Ids, so each stick's Config.MapType picks
            // its list entry.
            SelJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == LeftJoystickMapType);
            SelRightJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == RightJoystickMapType);
            // Profile to canvas: value * 250 / 127 in integer arithmetic, minus the 15 px
            // half-width. For example 64 → 125 → 110. The reverse conversion in the drag handlers
            // gives (110+15)*127/250 = 63, so a value can shift by one on the way back.
            Point1.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point1.Y = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point2.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point2.Y = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_Y * RealCalMaxXYValue / GamepadMaxXYValue - 15;

            RPoint1.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint1.Y = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_Y* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint2.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint2.Y = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y* RealCalMaxXYValue / GamepadMaxXYValue-15;

            // Line1 starts at (0,250), the canvas bottom-left in this flipped y system;
            // refreshLine fills in every other endpoint.
            Line1 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 250,
                X2 = 0,
                Y2 = 0
            };

            Line2 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 0
            };

            Line3 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 0
            };

            RLine1 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 250,
                X2 = 0,
                Y2 = 0
            };

            RLine2 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 0
            };

            RLine3 = new LineViewModel()
            {
                X1 = 0,
                Y1 = 0,
                X2 = 0,
                Y2 = 0
            };

            // Must run after the points and lines exist, because both refresh methods read the
            // points and write the line objects.
            refreshLine();
            refreshLineR();
        }



        public DelegateCommand<string> AddCommand
        {
            get
            {
                return _AddCommand ?? (_AddCommand = new DelegateCommand<string>(this.ExecuteAddCommand));
            }
        }

        /// <summary>
        /// Only the parameter "0" acts: it raises the left curve's Zero and Point0_X together by
        /// one, stopping once Zero reaches 100, then moves Point1 horizontally and redraws. For
        /// example, Point0_X 10 → 11 puts Point1.X at 11*250/127 - 15 = 6.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                if (CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Zero < 100)
                {
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Zero += 1;
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X += 1;
                    Point1.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
                    refreshLine();
                }
            }
        }

        public DelegateCommand<string> AddRightCommand
        {
            get
            {
                return _AddRightCommand ?? (_AddRightCommand = new DelegateCommand<string>(this.ExecuteAddRightCommand));
            }
        }

        void ExecuteAddRightCommand(string param)
        {
            if (param == "0")
            {
                if (CurrentGPConfig.JoyMapping.RightJoystic.Curve.Zero < 100)
                {
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Zero += 1;
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X += 1;
                    RPoint1.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
                    refreshLineR();
                }
            }
        }

        public DelegateCommand<DragDeltaEventArgs> DragCompletedPoint1Command => _DragCompletedPoint1Command
             ?? (_DragCompletedPoint1Command = new DelegateCommand<DragDeltaEventArgs>(this.ExecuteDragCompletedPoint1Command));

        void ExecuteDragCompletedPoint1Command(DragDeltaEventArgs obj)
        {
            this.IsToolTipVisible = false;
        }

        /// <summary>
        /// Fires when a left-curve drag ends and marks the left curve as custom (index 3).
        /// </summary>
        public DelegateCommand<DragDeltaEventArgs> DragCompletedCommand => _DragCompletedCommand
             ?? (_DragCompletedCommand = new DelegateCommand<DragDeltaEventArgs>(this.ExecuteDragCompletedCommand));

        /// <summary>
        /// The setter already writes the type into the profile when the index changes; the explicit
        /// assignment also covers the case where the index was already 3 and the setter returned
        /// early.
        /// </summary>
        void ExecuteDragCompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedCurveTypeIndex = 3;
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type = SelectedCurveTypeIndex;
        }

        public DelegateCommand<DragDeltaEventArgs> DragCompletedRightPoint1Command => _DragCompletedRightPoint1Command
             ?? (_DragCompletedRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(this.ExecuteDragCompletedRightPoint1Command));

        void ExecuteDragCompletedRightPoint1Command(DragDeltaEventArgs obj)
        {
        }

        public DelegateCommand<DragDeltaEventArgs> DragRightPoint2CompletedCommand => _DragRightPoint2CompletedCommand
             ?? (_DragRightPoint2CompletedCommand = new DelegateCommand<DragDeltaEventArgs>(this.ExecuteDragRightPoint2CompletedCommand));

        /// <summary>
        /// Right-curve counterpart of ExecuteDragCompletedCommand: marks the right curve as type 3
        /// in both the index and the profile.
        /// </summary>
        void ExecuteDragRightPoint2CompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedRightCurveTypeIndex = 3;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type = SelectedRightCurveTypeIndex;
        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaPoint1Command
        {
            get
            {
                return _DragDeltaPoint1Command ?? (_DragDeltaPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaPoint1Command));
            }
        }

        /// <summary>
        /// Moves the lower left control point by the drag delta. It is clamped between the canvas
        /// origin (-15) and Point2 on each axis, so Point1 never passes Point2. The result is then
        /// stored in profile units.
        /// </summary>
        void ExecuteDragDeltaPoint1Command(DragDeltaEventArgs e)
        {
            var np1x = Point1.X + e.HorizontalChange;
            // Vertical change is subtracted because canvas Y is drawn flipped (convertBottom2Top),
            // so dragging up increases the stored Y.
            var np1y = Point1.Y - e.VerticalChange;
            if (np1x < -PointHalf)
            {
                np1x = -PointHalf;
            }
            else if (np1x > Point2.X)
            {
                np1x = Point2.X;
            }

            if (np1y < -PointHalf)
            {
                np1y = -PointHalf;
            }
            else if (np1y > Point2.Y)
            {
                np1y = Point2.Y;
            }
            //计算手柄的X值
            var reald0x = (int)(np1x + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            // Keeps Point0_X from going below ZeroValueL. If ZeroValueL were 5, a drag to the far
            // left gives reald0x 0, which is raised to 5, and the point snaps to 5*250/127 - 15 =
            // -6.
            if (reald0x <= ZeroValueL)
            {
                reald0x = (int)ZeroValueL;
                np1x = reald0x * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            }

            Point1.X = np1x;
            Point1.Y = np1y;
            // Pixels back to profile units: (pixel + 15) * 127 / 250, truncated; e.g. 235 → 127
            // and -15 → 0.
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X = (int)(Point1.X + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y = (int)(Point1.Y + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            FLog.d("LPoint1:" + Newtonsoft.Json.JsonConvert.SerializeObject(Point1));
            // Hands the edited profile back to the application so other readers of
            // App.SelGameConfig see the new curve.
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("CurrentGPConfig.JoyMapping.LeftJoystic.Curve:" + Newtonsoft.Json.JsonConvert.SerializeObject(CurrentGPConfig.JoyMapping.LeftJoystic.Curve));
            // Any drag marks the curve as custom; through the setter this also writes Type = 3
            // into the left curve in the profile.
            SelectedCurveTypeIndex = 3;
            refreshLine();

        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint1Command
        {
            get
            {
                return _DragDeltaRightPoint1Command ?? (_DragDeltaRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint1Command));
            }
        }

        /// <summary>
        /// Right-stick counterpart of ExecuteDragDeltaPoint1Command. It clamps RPoint1 between -15
        /// and RPoint2, enforces the ZeroValueR floor on X, stores the profile values, and marks
        /// the right curve as type 3.
        /// </summary>
        void ExecuteDragDeltaRightPoint1Command(DragDeltaEventArgs e)
        {
            var np1x = RPoint1.X + e.HorizontalChange;
            var np1y = RPoint1.Y - e.VerticalChange;
            if (np1x < -PointHalf)
            {
                np1x = -PointHalf;
            }
            else if (np1x > RPoint2.X)
            {
                np1x = RPoint2.X;
            }

            if (np1y < -PointHalf)
            {
                np1y = -PointHalf;
            }
            else if (np1y > RPoint2.Y)
            {
                np1y = RPoint2.Y;
            }
            //计算手柄的X值
            var reald0x = (int)(np1x + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            // Same floor rule as the left curve, using ZeroValueR: a position at or below it snaps
            // to ZeroValueR converted back to pixels.
            if (reald0x <= ZeroValueR)
            {
                reald0x = (int)ZeroValueR;
                np1x = reald0x * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            }

            RPoint1.X = np1x;
            RPoint1.Y = np1y;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X = (int)(RPoint1.X + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_Y = (int)(RPoint1.Y + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("RPoint1:" + Newtonsoft.Json.JsonConvert.SerializeObject(RPoint1));

            SelectedRightCurveTypeIndex = 3;
            refreshLineR();
        }

        public DelegateCommand<DragDeltaEventArgs> DragDeltaCommand
        {
            get
            {
                return _DragDeltaCommand ?? (_DragDeltaCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaCommand));
            }
        }

        /// <summary>
        /// Moves the upper left control point. It is clamped from Point1 up to MaxUIValue -
        /// PointHalf = 235, whose centre at 250 converts to the maximum profile value 127. Unlike
        /// Point1, there is no zero-value floor here.
        /// </summary>
        void ExecuteDragDeltaCommand(DragDeltaEventArgs e)
        {
            var np2x = Point2.X + e.HorizontalChange;
            var np2y = Point2.Y - e.VerticalChange;
            // Clamping to Point1 on both axes keeps the invariant Point1 ≤ Point2 that the drag
            // handlers maintain together.
            if (np2x < Point1.X)
            {
                np2x = Point1.X;
            }
            else if ((np2x + PointHalf) > MaxUIValue)
            {
                np2x = MaxUIValue - PointHalf;
            }

            if (np2y < Point1.Y)
            {
                np2y = Point1.Y;
            }
            else if ((np2y + PointHalf) > MaxUIValue)
            {
                np2y = MaxUIValue - PointHalf;
            }

            Point2.X = np2x;
            Point2.Y = np2y;
            // Converted with the same (pixel + 15) * 127 / 250 rule as Point1, e.g. pixel 110 →
            // 63.
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_X = (int)(Point2.X + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_Y = (int)(Point2.Y + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;

            FLog.d("e.HorizontalChange:" + np2x);
            FLog.d("e.VerticalChange:" + np2y);
            FLog.d("MaxUIValue:" + MaxUIValue);
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("LPoint2:" + Newtonsoft.Json.JsonConvert.SerializeObject(Point2));

            // Marks the left curve custom and, via the setter, writes Type = 3 into the profile
            // before the redraw.
            SelectedCurveTypeIndex = 3;
            refreshLine();
        }
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint2Command
        {
            get
            {
                return _DragDeltaRightPoint2Command ?? (_DragDeltaRightPoint2Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint2Command));
            }
        }

        /// <summary>
        /// Right-stick counterpart of ExecuteDragDeltaCommand: it clamps RPoint2 between RPoint1
        /// and 235 on each axis, stores Point1_X/Point1_Y, and marks the right curve as type 3.
        /// </summary>
        void ExecuteDragDeltaRightPoint2Command(DragDeltaEventArgs e)
        {
            var np2x = RPoint2.X + e.HorizontalChange;
            var np2y = RPoint2.Y - e.VerticalChange;
            if (np2x < RPoint1.X)
            {
                np2x = RPoint1.X;
            }
            else if ((np2x + PointHalf) > MaxUIValue)
            {
                np2x = MaxUIValue - PointHalf;
            }

            if (np2y < RPoint1.Y)
            {
                np2y = RPoint1.Y;
            }
            else if ((np2y + PointHalf) > MaxUIValue)
            {
                np2y = MaxUIValue - PointHalf;
            }

            RPoint2.X = np2x;
            RPoint2.Y = np2y;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X = (int)(RPoint2.X + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y = (int)(RPoint2.Y + PointHalf) * GamepadMaxXYValue / RealCalMaxXYValue;

            FLog.d("e.HorizontalChange:" + np2x);
            FLog.d("e.VerticalChange:" + np2y);
            FLog.d("MaxUIValue:" + MaxUIValue);
            FLog.d("RPoint2:" + Newtonsoft.Json.JsonConvert.SerializeObject(RPoint2));
            App.SelGameConfig.Config = CurrentGPConfig;
            SelectedRightCurveTypeIndex = 3;

            refreshLineR();
        }

        /// <summary>
        /// Redraws the left curve as three joined segments: bottom-left corner → Point1 centre →
        /// Point2 centre → top-right corner (250,0). Each point's top-left is shifted by PointHalf
        /// to its centre and its Y is flipped.
        /// </summary>
        void refreshLine()
        {
            // Line1 keeps its start at (0,250) from InitJSData, so only its end follows Point1.
            Line1.X2 = Point1.X + PointHalf;
            Line1.Y2 = convertBottom2Top(Point1.Y + PointHalf);

            Line2.X1 = Point1.X + PointHalf;
            Line2.Y1 = convertBottom2Top(Point1.Y + PointHalf);
            Line2.X2 = Point2.X + PointHalf;
            Line2.Y2 = convertBottom2Top(Point2.Y + PointHalf);

            // Line3 always ends at (250, 0), the curve's fixed maximum corner.
            Line3.X1 = Point2.X + PointHalf;
            Line3.Y1 = convertBottom2Top(Point2.Y + PointHalf);
            Line3.X2 = MaxUIValue;
            Line3.Y2 = convertBottom2Top(MaxUIValue);
        }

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
            RLine3.X2 = MaxUIValue;
            RLine3.Y2 = convertBottom2Top(MaxUIValue);
        }

        /// <summary>
        /// Flips a y-up value into canvas coordinates: 0 → 250, 125 → 125, 250 → 0.
        /// </summary>
        private double convertBottom2Top(double bottom)
        {
            return MaxUIValue - bottom;
        }

        private DelegateCommand<string> _GoJoyNav;
        public DelegateCommand<string> GoJoyNav
        {
            get
            {
                return _GoJoyNav ?? (_GoJoyNav = new DelegateCommand<string>(ExecuteGoJoyNav));
            }
        }

        /// <summary>
        /// "0" shows the left stick panel; any other value, including null, shows the right one, so
        /// exactly one panel is visible.
        /// </summary>
        void ExecuteGoJoyNav(string param)
        {
            if (param == "0")
            {
                this.IsShowLeft = true;
                this.IsShowRight = false;
            }
            else
            {
                this.IsShowLeft = false;
                this.IsShowRight = true;
            }
        }
    }
}
