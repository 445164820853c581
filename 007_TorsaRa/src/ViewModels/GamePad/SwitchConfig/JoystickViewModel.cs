/*
 * Backs a joystick settings page that shows live stick positions and lets the user edit a
 * two-handle response curve for each stick. After SetSubscribe runs, input arrives as byte arrays
 * through GamePadDataEvent. OnReceiveData passes the first two bytes to UpdatePoint, which maps
 * them into LeftJoyX and LeftJoyY. Curve handles are kept in UI units (-15 to 235) while the
 * config holds stick units (0 to 127); InitJSData converts config values into handle positions.
 * Each drag handler clamps its handle, converts it back, writes the result into CurrentGPConfig,
 * stores that config on App.SelGameConfig and redraws the polyline through refreshLine or
 * refreshLineR.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.UI;
using TorsaRa.Common.Services.Protocol;
using LibCommon.Utils;
using LibCommon.Model.GamepadConfigBean;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    /// <summary>
    /// Left-stick members use Point1, Point2 and Line1 to Line3, and right-stick members mirror
    /// them with an R prefix; the paired handlers repeat the same arithmetic on their own set.
    /// </summary>
    class JoystickViewModel : BaseGamePadModel
    {
        private AllConfigBean currentGamepadConfig;
        
        /// <summary>
        /// Holds the game config being edited; drag and add handlers change its curve values in
        /// place.
        /// </summary>
        public AllConfigBean CurrentGPConfig
        {


            get { return currentGamepadConfig; }
            set
            {


                // Skips the notifications when the same config is assigned again, as happens when
                // InitJSData re-reads App.SelGameConfig right after the constructor has set it.
                if (Equals(currentGamepadConfig, value))
                {


                    return;
                }


                currentGamepadConfig = value;
                // Raises change notifications for the command properties so bindings re-read them
                // after a config swap; the commands themselves are created once and kept.
                OnPropertyChanged(nameof(AddCommand));
                OnPropertyChanged(nameof(AddRightCommand));
                OnPropertyChanged(nameof(DragCompletedCommand));
                OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                OnPropertyChanged(nameof(DragDeltaPoint1Command));
                OnPropertyChanged(nameof(DragDeltaRightPoint1Command));
                OnPropertyChanged(nameof(DragDeltaCommand));
                OnPropertyChanged(nameof(DragDeltaRightPoint2Command));
                RaisePropertyChanged(nameof(CurrentGPConfig));
            }
        }

        /// <summary>
        /// Largest distance from centre in stick units; raw axis bytes are centred on 128, and
        /// curve points are stored in the 0 to 127 range.
        /// </summary>
        private const int GamepadMaxXYValue = 127;
        /// <summary>
        /// Denominator in getUIPosition: a canvas value of 0 to 254 maps to 0 to 250 UI units.
        /// </summary>
        private int MaxDataValue = 254;
         
        /// <summary>
        /// Size of the curve canvas in UI units; the last curve segment ends at this value and
        /// convertBottom2Top flips Y against it.
        /// </summary>
        private int MaxUIValue = 250;
        /// <summary>
        /// Offset between a handle's stored position and the point its lines meet; the lowest
        /// handle coordinate is -PointHalf.
        /// </summary>
        private int PointHalf = 15;
        private const int RealMaxXYValue = 235;
        /// <summary>
        /// Together with GamepadMaxXYValue this scales stick units to UI units as v * 250 / 127 -
        /// 15, so 0 maps to -15 and 127 maps to 235.
        /// </summary>
        private const int RealCalMaxXYValue = 250;

        /// <summary>
        /// Reads the selected config, creates the four handles, loads them from the config, then
        /// fills in the background path and theme from the selected device info.
        /// </summary>
        public JoystickViewModel()
        {
            CurrentGPConfig = App.SelGameConfig?.Config;


            // The handles must exist before InitJSData runs, because it writes their X and Y
            // directly.
            Point1 = new DraggablePointViewModel()
            {
                X = -15,
                Y = -15
            };

            Point2 = new DraggablePointViewModel()
            {
                X = -15,
                Y = -15
            };

            RPoint1 = new DraggablePointViewModel()
            {
                X = -15,
                Y = -15
            };

            RPoint2 = new DraggablePointViewModel()
            {
                X = -15,
                Y = -15
            };

            // If there is no config, InitJSData returns early, so the handles stay at -15 and the
            // Line objects are never created.
            InitJSData();
            // When SelFDGDeviceInfo is null, the null-conditional yields null and the
            // concatenation leaves that path segment empty.
            JoystickBgPic = "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo?.ResName + "/joystick_bg.jpg";
            if (ThemeModel == null)
            {
                ThemeModel = new ThemeModel();
            }

            // The theme takes its colours from the device info, with a '#' prefixed to each stored
            // value.
            ThemeModel.IsIP = (bool)UniqueData.SelFDGDeviceInfo?.IsIP;
            ThemeModel.ThemeBgColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeBgColor;
            ThemeModel.ThemeFrColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrColor;
            ThemeModel.ThemeFrHoverColor = "#" + UniqueData.SelFDGDeviceInfo?.ThemeFrHoverColor;
            ThemeModel.ThemeHomeResource =
                "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + "/ip_home.png";
            ThemeModel.ThemeTestResource =
                "/Assets/Resources/product/" + UniqueData.SelFDGDeviceInfo.ResName + "/test_bg.png";
        }

        private static JoystickViewModel instance;

        /// <summary>
        /// Creates one shared instance on the first call and returns it on every later call.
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
        /// Starts the native data listener and routes every GamePadDataEvent payload to
        /// OnReceiveData; UnSubscribe undoes both steps.
        /// </summary>
        public void SetSubscribe()
        {
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        public void UnSubscribe()
        {
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }

        /// <summary>
        /// The buffer must hold at least four bytes, since indexes 0 to 3 are read; only bytes 0
        /// and 1 reach UpdatePoint, so only the left marker moves.
        /// </summary>
        public void OnReceiveData(byte[] readBuffer)
        {
            FLog.d("OnReceiveData Joystick View Model");
            var roundedIndex = readBuffer[0] & 0xff;
            var roundedIndex1 = readBuffer[1] & 0xff;
            var roundedIndex2 = readBuffer[2] & 0xff;
            var roundedIndex3 = readBuffer[3] & 0xff;
            UpdatePoint(roundedIndex, roundedIndex1);
        }


        /// <summary>
        /// Converts raw axis bytes into marker positions. Example: lx=200, ly=128 gives distance 72
        /// and angle 0, so canvasX=199 and canvasY=127. getUIPosition then gives 195 and 125, and
        /// subtracting PointHalf sets LeftJoyY=180 and LeftJoyX=110.
        /// </summary>
        public void UpdatePoint(int lx, int ly)
        {


            // Euclidean distance of the raw reading from the centre value 128.
            var tagggetDistance = (int)Math.Sqrt(Math.Abs(lx - 128) * Math.Abs(lx - 128) + Math.Abs(ly - 128) * Math.Abs(ly - 128));
            // Clamps the distance to a circle of radius 127 and zeroes readings within 10 of
            // centre. A corner reading (255,255) gives 179, which becomes 127; a reading 5 away
            // becomes 0, so the marker rests at the centre.
            if (tagggetDistance > GamepadMaxXYValue)
            {
                tagggetDistance = GamepadMaxXYValue;
            }
            else if (tagggetDistance < 10)
            {
                tagggetDistance = 0;
            }


            // The Y difference is negated so the angle follows the usual math orientation; canvasY
            // below flips it back, so canvasY still grows with ly.
            var tagggetAngle = Math.Atan2(128 - ly, lx - 128);
            var pointaSinDistance = (int)(tagggetDistance * Math.Cos(tagggetAngle));
            var pointaCosDistance = (int)(tagggetDistance * Math.Sin(tagggetAngle));

            // Rebuilds the clamped point around centre 127; the casts truncate toward zero, so
            // (255,255) lands on canvas (216,216).
            var canvasX = GamepadMaxXYValue + pointaSinDistance;
            var canvasY = GamepadMaxXYValue - pointaCosDistance;

            // LeftJoyY receives the horizontal canvas value and LeftJoyX the vertical one, as the
            // assignments are written.
            LeftJoyY = getUIPosition(canvasX) - PointHalf;
            LeftJoyX = getUIPosition(canvasY) - PointHalf;
        }

        /// <summary>
        /// Uses the same distance, dead-zone and angle math as UpdatePoint but stores raw canvas
        /// values (0 to 254) in RightJoyX and RightJoyY without UI scaling or the PointHalf offset.
        /// </summary>
        public void updateCicle(int x, int y)
        {


            var tagggetDistance = (int)Math.Sqrt(Math.Abs(x - 128) * Math.Abs(x - 128) + Math.Abs(y - 128) * Math.Abs(y - 128));
            if (tagggetDistance > GamepadMaxXYValue)
            {
                tagggetDistance = GamepadMaxXYValue;
            }
            else if (tagggetDistance < 10)
            {
                tagggetDistance = 0;
            }

            var tagggetAngle = Math.Atan2(128 - y, x - 128);
            var pointaSinDistance = (int)(tagggetDistance * Math.Cos(tagggetAngle));
            var pointaCosDistance = (int)(tagggetDistance * Math.Sin(tagggetAngle));

            var canvasX = GamepadMaxXYValue + pointaSinDistance;
            var canvasY = GamepadMaxXYValue - pointaCosDistance;
            RightJoyX = canvasX;
            RightJoyY = canvasY;
            FLog.d("RightJoyX:" + RightJoyX.ToString() + "    RightJoyY:" + RightJoyY.ToString());
        }

        /// <summary>
        /// Scales a canvas value by 250/254 with float division and then truncates: 127 gives 125,
        /// and 199 gives 195.
        /// </summary>
        private int getUIPosition(int pos)
        {
            return (int)(MaxUIValue * ((float)pos / MaxDataValue));
        }

   

        /// <summary>
        /// Resets the view to the left panel and reloads every handle, line, dead-zone value and
        /// map selection from the selected config. The handles must already exist, and refreshLine
        /// and refreshLineR run last because they need the new Line objects.
        /// </summary>
        public void InitJSData()
        {
            IsShowLeft = true;
            IsShowRight = false;

            // Assigning the property here also raises its notifications if the selected config has
            // changed since construction.
            CurrentGPConfig = App.SelGameConfig?.Config;

            if (CurrentGPConfig == null)
            {
                return;
            }

            // The curve values go into the live-position properties unchanged, with no UI scaling,
            // until UpdatePoint overwrites them.
            LeftJoyY = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X;
            LeftJoyX = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y;
            RightJoyY = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X;
            RightJoyX = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y;

            // Each entry's Id equals its MapType, and the FirstOrDefault lookups below match a
            // config MapType against Id.
            JoyMapList = new List<JoystickMap>()
            {
                new () { Id = 0, MapType = 0, Name = "左摇杆" },
                new () { Id = 1, MapType = 1, Name = "右摇杆" }
            };

            // A missing joystick Config block falls back to map type 0, the first list entry.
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
                // Writes the field directly, which bypasses the setter, so no change notification
                // is raised and nothing is written back to the config.
                _selectedCurveTypeIndex= CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type;
            }


            if (CurrentGPConfig.JoyMapping.RightJoystic.Curve != null)
            {
                // Goes through the setter, which raises notifications and writes the same value
                // back into the right curve Type.
                SelectedRightCurveTypeIndex= CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type;
            }

            // A MapType other than 0 or 1 makes FirstOrDefault return null, which leaves no map
            // selected.
            SelJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == LeftJoystickMapType);
            SelRightJoystickMap = JoyMapList.FirstOrDefault(item => item.Id == RightJoystickMapType);
            // Converts stick units to handle positions using integer arithmetic. Example:
            // Point0_X=63 gives 63*250/127 = 124, and 124 - 15 = 109.
            Point1.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point1.Y = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point2.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            Point2.Y = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_Y * RealCalMaxXYValue / GamepadMaxXYValue - 15;

            RPoint1.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint1.Y = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_Y* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint2.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X* RealCalMaxXYValue / GamepadMaxXYValue-15;
            RPoint2.Y = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y* RealCalMaxXYValue / GamepadMaxXYValue-15;

            // Line1 starts at (0,250), which is the bottom-left corner in the top-origin
            // coordinates the lines use; refreshLine supplies its other end.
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

            // Dead-zone values that the Point1 and RPoint1 drag handlers use as lower limits.
            ZeroValueL = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Zero;
            ZeroValueR = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Zero;
            refreshLine();
            refreshLineR();
        }
        private DelegateCommand<string> _AddCommand;
        /// <summary>
        /// Created on first access and reused afterwards; the same pattern applies to every command
        /// property below.
        /// </summary>
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Only the parameter "0" does anything. It raises the left dead zone and Point0_X together
        /// by one step while Zero is below 100, so Zero stops at 100.
        /// </summary>
        private void ExecuteAddCommand(string param)
        {
            if (param == "0")
            {
                if (CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Zero < 100)
                {
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Zero++;
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X++;

                    // Moves the Point1 handle to match the new Point0_X, and refreshLine then
                    // redraws the curve through it.
                    Point1.X = CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;
                    refreshLine();
                }
            }
        }
        private DelegateCommand<string> _AddRightCommand;
        public DelegateCommand<string> AddRightCommand => _AddRightCommand ?? (_AddRightCommand = new DelegateCommand<string>(ExecuteAddRightCommand));

        /// <summary>
        /// Right-stick counterpart of ExecuteAddCommand, working on RightJoystic.Curve, RPoint1 and
        /// refreshLineR.
        /// </summary>
        private void ExecuteAddRightCommand(string param)
        {
            if (param == "0")
            {
                if (CurrentGPConfig.JoyMapping.RightJoystic.Curve.Zero < 100)
                {
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Zero++;
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X++;
                    RPoint1.X = CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X * RealCalMaxXYValue / GamepadMaxXYValue - 15;

                    refreshLineR();
                }
            }
        }

        private DelegateCommand<DragDeltaEventArgs> _DragCompletedPoint1Command;
        public DelegateCommand<DragDeltaEventArgs> DragCompletedPoint1Command => _DragCompletedPoint1Command ?? (_DragCompletedPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedPoint1Command));

        /// <summary>
        /// Only hides the tooltip; no curve values change.
        /// </summary>
        private void ExecuteDragCompletedPoint1Command(DragDeltaEventArgs obj)
        {
           IsToolTipVisible=false;  
        }

        private DelegateCommand<DragDeltaEventArgs> _DragCompletedCommand;
        public DelegateCommand<DragDeltaEventArgs> DragCompletedCommand => _DragCompletedCommand ?? (_DragCompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedCommand));

        /// <summary>
        /// When the Point2 drag ends, switches the left curve type index to 3, the same value every
        /// left drag-delta handler sets.
        /// </summary>
        private void ExecuteDragCompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedCurveTypeIndex = 3;
            // The setter copies the index into the config only when the value changes; this line
            // also writes it when the index was already 3.
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type = SelectedCurveTypeIndex;
        }


        private DelegateCommand<DragDeltaEventArgs> _DragCompletedRightPoint1Command;
        public DelegateCommand<DragDeltaEventArgs> DragCompletedRightPoint1Command => _DragCompletedRightPoint1Command ?? (_DragCompletedRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragCompletedRightPoint1Command));

        private void ExecuteDragCompletedRightPoint1Command(DragDeltaEventArgs obj)
        {
        }

        private DelegateCommand<DragDeltaEventArgs> _DragRightPoint2CompletedCommand;
        public DelegateCommand<DragDeltaEventArgs> DragRightPoint2CompletedCommand => _DragRightPoint2CompletedCommand ?? (_DragRightPoint2CompletedCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragRightPoint2CompletedCommand));

        /// <summary>
        /// Right-stick counterpart of ExecuteDragCompletedCommand.
        /// </summary>
        private void ExecuteDragRightPoint2CompletedCommand(DragDeltaEventArgs obj)
        {
            SelectedRightCurveTypeIndex = 3;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type = SelectedRightCurveTypeIndex;
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaPoint1Command;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaPoint1Command => _DragDeltaPoint1Command ?? (_DragDeltaPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaPoint1Command));

        /// <summary>
        /// Moves the first left handle. Y is measured upward from the bottom, so the
        /// downward-positive VerticalChange is subtracted.
        /// </summary>
        void ExecuteDragDeltaPoint1Command(DragDeltaEventArgs e)
        {
            double point1X = Point1.X + e.HorizontalChange;
            double point1Y = Point1.Y - e.VerticalChange;

            // Keeps Point1 between -PointHalf and Point2 on each axis, so the first handle can
            // never pass the second.
            if (point1X < -PointHalf)
            {
                point1X = -PointHalf;
            }
            else if (point1X > Point2.X)
            {
                point1X = Point2.X;
            }

            if (point1Y < -PointHalf)
            {
                point1Y = -PointHalf;
            }
            else if (point1Y > Point2.Y)
            {
                point1Y = Point2.Y;
            }


            // Converts the X position to stick units. The cast applies to (point1X + 15) before
            // the integer multiply and divide, so 110 becomes 125*127/250 = 63.
            int roundedIndex = (int)(point1X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;

            // Keeps the handle above the dead zone. Example: with ZeroValueL=20, dragging to X=10
            // gives index 12, so index becomes 20 and point1X becomes 20*250/127 - 15 = 24.
            if (roundedIndex <= ZeroValueL)
            {
                roundedIndex = (int)ZeroValueL;
                point1X = roundedIndex * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            }

            Point1.X = point1X;
            Point1.Y = point1Y;

            // Stores the clamped position back in stick units using the same truncating conversion
            // as above.
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_X = (int)(Point1.X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point0_Y = (int)(Point1.Y + 15) * GamepadMaxXYValue / RealCalMaxXYValue;

            FLog.d("LPoint1:" + JsonConvert.SerializeObject(Point1));
            // Publishes the edited config to App.SelGameConfig on every drag step, not only when
            // the drag ends.
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("CurrentGPConfig.JoyMapping.LeftJoystic.Curve:" + JsonConvert.SerializeObject(CurrentGPConfig.JoyMapping.LeftJoystic.Curve));
            // Any manual drag switches the left curve type index to 3, and the setter writes it
            // into the config.
            SelectedCurveTypeIndex = 3;
            refreshLine();
        }


        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint1Command;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint1Command => _DragDeltaRightPoint1Command ?? (_DragDeltaRightPoint1Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint1Command));

        /// <summary>
        /// Right-stick counterpart of ExecuteDragDeltaPoint1Command, clamped against RPoint2 and
        /// ZeroValueR.
        /// </summary>
        void ExecuteDragDeltaRightPoint1Command(DragDeltaEventArgs e)
        {
            double point1X = RPoint1.X + e.HorizontalChange;
            double point1Y = RPoint1.Y - e.VerticalChange;

            if (point1X < -PointHalf)
            {
                point1X = -PointHalf;
            }
            else if (point1X > RPoint2.X)
            {
                point1X = RPoint2.X;
            }

            if (point1Y < -PointHalf)
            {
                point1Y = -PointHalf;
            }
            else if (point1Y > RPoint2.Y)
            {
                point1Y = RPoint2.Y;
            }

            // Same truncating conversion and dead-zone clamp as the left handler, using
            // ZeroValueR.
            int roundedIndex = (int)(point1X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;

            if (roundedIndex <= ZeroValueR)
            {
                roundedIndex = (int)ZeroValueR;
                point1X = roundedIndex * RealCalMaxXYValue / GamepadMaxXYValue - 15;
            }

            RPoint1.X = point1X;
            RPoint1.Y = point1Y;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_X = (int)(RPoint1.X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point0_Y = (int)(RPoint1.Y + 15) * GamepadMaxXYValue / RealCalMaxXYValue;
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("RPoint1:" + JsonConvert.SerializeObject(RPoint1));
            SelectedRightCurveTypeIndex = 3;

            refreshLineR();
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaCommand;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaCommand => _DragDeltaCommand ?? (_DragDeltaCommand = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaCommand));

        /// <summary>
        /// Moves the second left handle. It is clamped to at least Point1 on each axis and at most
        /// MaxUIValue - PointHalf = 235, so dragging X to 240 stores 235, which is 127 in stick
        /// units.
        /// </summary>
        void ExecuteDragDeltaCommand(DragDeltaEventArgs e)
        {
            double point2X = Point2.X + e.HorizontalChange;
            double point2Y = Point2.Y - e.VerticalChange;

            if (point2X < Point1.X)
            {
                point2X = Point1.X;
            }
            else if (point2X + PointHalf > MaxUIValue)
            {
                point2X = MaxUIValue - PointHalf;
            }

            if (point2Y < Point1.Y)
            {
                point2Y = Point1.Y;
            }
            else if (point2Y + PointHalf > MaxUIValue)
            {
                point2Y = MaxUIValue - PointHalf;
            }

            Point2.X = point2X;
            Point2.Y = point2Y;

            // Writes Point1_X and Point1_Y in stick units: 235 becomes 250*127/250 = 127.
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_X = (int)(Point2.X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Point1_Y = (int)(Point2.Y + 15) * GamepadMaxXYValue / RealCalMaxXYValue;

            FLog.d("e.HorizontalChange:" + point2X);
            FLog.d("e.VerticalChange:" + point2Y);
            FLog.d("MaxUIValue:" + MaxUIValue);
            App.SelGameConfig.Config = CurrentGPConfig;
            FLog.d("LPoint2:" + JsonConvert.SerializeObject(Point2));
            SelectedCurveTypeIndex = 3;
            refreshLine();
        }

        private DelegateCommand<DragDeltaEventArgs> _DragDeltaRightPoint2Command;
        public DelegateCommand<DragDeltaEventArgs> DragDeltaRightPoint2Command => _DragDeltaRightPoint2Command ?? (_DragDeltaRightPoint2Command = new DelegateCommand<DragDeltaEventArgs>(ExecuteDragDeltaRightPoint2Command));

        /// <summary>
        /// Right-stick counterpart of ExecuteDragDeltaCommand, clamped against RPoint1 and the 235
        /// limit.
        /// </summary>
        void ExecuteDragDeltaRightPoint2Command(DragDeltaEventArgs e)
        {
            double point2X = RPoint2.X + e.HorizontalChange;
            double point2Y = RPoint2.Y - e.VerticalChange;

            if (point2X < RPoint1.X)
            {
                point2X = RPoint1.X;
            }
            else if (point2X + PointHalf > MaxUIValue)
            {
                point2X = MaxUIValue - PointHalf;
            }

            if (point2Y < RPoint1.Y)
            {
                point2Y = RPoint1.Y;
            }
            else if (point2Y + PointHalf > MaxUIValue)
            {
                point2Y = MaxUIValue - PointHalf;
            }

            RPoint2.X = point2X;
            RPoint2.Y = point2Y;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_X = (int)(RPoint2.X + 15) * GamepadMaxXYValue / RealCalMaxXYValue;
            CurrentGPConfig.JoyMapping.RightJoystic.Curve.Point1_Y = (int)(RPoint2.Y + 15) * GamepadMaxXYValue / RealCalMaxXYValue;

            FLog.d("e.HorizontalChange:" + point2X);
            FLog.d("e.VerticalChange:" + point2Y);
            FLog.d("MaxUIValue:" + MaxUIValue);
            FLog.d("RPoint2:" + JsonConvert.SerializeObject(RPoint2));
            App.SelGameConfig.Config = CurrentGPConfig;
            SelectedRightCurveTypeIndex = 3;
            refreshLineR();
        }


        /// <summary>
        /// Redraws the three left segments from the bottom-left corner through Point1 and Point2 to
        /// the top-right corner. It needs the Line objects that InitJSData creates.
        /// </summary>
        private void refreshLine()
        {
            // Adding PointHalf turns a handle's stored position into the point where the lines
            // meet, and convertBottom2Top flips Y from bottom-origin to top-origin.
            Line1.X2 = Point1.X + PointHalf;
            Line1.Y2 = convertBottom2Top(Point1.Y + PointHalf);

            Line2.X1 = Point1.X + PointHalf;
            Line2.Y1 = convertBottom2Top(Point1.Y + PointHalf);
            Line2.X2 = Point2.X + PointHalf;
            Line2.Y2 = convertBottom2Top(Point2.Y + PointHalf);

            Line3.X1 = Point2.X + PointHalf;
            Line3.Y1 = convertBottom2Top(Point2.Y + PointHalf);
            // Line3 always ends at (250, 0), the top-right corner of the curve area.
            Line3.X2 = MaxUIValue;
            Line3.Y2 = convertBottom2Top(MaxUIValue);
        }


        /// <summary>
        /// Right-stick counterpart of refreshLine, using RPoint1, RPoint2 and RLine1 to RLine3.
        /// </summary>
        private void refreshLineR()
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
        /// Flips a bottom-origin Y into top-origin canvas space: 40 becomes 210, and 250 becomes 0.
        /// </summary>
        private double convertBottom2Top(double bottom)
        {
            return MaxUIValue - bottom;
        }


        private ThemeModel themeModel;
        /// <summary>
        /// Theme data the constructor fills in from the selected device info; the setter only
        /// notifies when a different instance is assigned.
        /// </summary>
        public ThemeModel ThemeModel
        {


            get { return themeModel; }
            set
            {


                if (Equals(themeModel, value))
                {
                    return;
                }
                themeModel = value;
                RaisePropertyChanged(nameof(ThemeModel));
            }
        }

        private List<JoystickMap> joyMapList;
     
        /// <summary>
        /// The stick-map choices that the selection lookups in InitJSData search by Id.
        /// </summary>
        public List<JoystickMap> JoyMapList
        {
            get => joyMapList;
            set
            {


                if (Equals(joyMapList, value))
                {
                    return;
                }


                joyMapList = value;
                OnPropertyChanged(nameof(JoyMapList));
            }
        }

        private int leftJoyY;
        /// <summary>
        /// Left live-marker position in UI units. The equality check means repeated identical
        /// readings raise no notification, and the same applies to the other three position
        /// properties.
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
                RaisePropertyChanged(nameof(LeftJoyY));
            }
        }

        private int leftJoyX;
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
                RaisePropertyChanged(nameof(LeftJoyX));
            }
        }

        private int rightJoyY;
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
                RaisePropertyChanged(nameof(RightJoyY));
            }
        }

        private int rightJoyX;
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
                RaisePropertyChanged(nameof(RightJoyX));
            }
        }
       

        private string _selectedCurveType;

        public string SelectedCurveType
        {
            get => _selectedCurveType;
            set
            {


                if (string.Equals(_selectedCurveType, value, StringComparison.Ordinal))
                {
                    return;
                }


                _selectedCurveType = value;
                RaisePropertyChanged(nameof(SelectedCurveType));
            }
        }


        private int _selectedCurveTypeIndex;

        public int SelectedCurveTypeIndex
        {
            get => _selectedCurveTypeIndex;
            set
            {
                // Assigning a new index also writes it into the left curve config when
                // CurrentGPConfig is set.
                if (_selectedCurveTypeIndex == value)
                {
                    return;
                }


                _selectedCurveTypeIndex = value;
                // Also raises a notification for DragCompletedCommand, which is the handler that
                // sets this index to 3.
                OnPropertyChanged(nameof(DragCompletedCommand));
                RaisePropertyChanged(nameof(SelectedCurveTypeIndex));
                if (CurrentGPConfig != null)
                    CurrentGPConfig.JoyMapping.LeftJoystic.Curve.Type = _selectedCurveTypeIndex;
            }
        }


        private int _selectedRightCurveTypeIndex;

        /// <summary>
        /// Mirrors SelectedCurveTypeIndex for the right stick, writing into RightJoystic.Curve.Type
        /// and notifying DragRightPoint2CompletedCommand.
        /// </summary>
        public int SelectedRightCurveTypeIndex
        {
            get => _selectedRightCurveTypeIndex;
            set
            {
                if (_selectedRightCurveTypeIndex == value)
                {
                    return;
                }


                _selectedRightCurveTypeIndex = value;
                OnPropertyChanged(nameof(DragRightPoint2CompletedCommand));
                RaisePropertyChanged(nameof(SelectedRightCurveTypeIndex));
                if (CurrentGPConfig != null)
                    CurrentGPConfig.JoyMapping.RightJoystic.Curve.Type = _selectedRightCurveTypeIndex;
            }
        } 
         
        private string joystickBgPic;

        /// <summary>
        /// Background image path the constructor builds from the device resource name.
        /// </summary>
        public string JoystickBgPic
        {
            get => joystickBgPic;
            set
            {


                if (string.Equals(joystickBgPic, value, StringComparison.Ordinal))
                {
                    return;
                }


                joystickBgPic = value;
                RaisePropertyChanged(nameof(JoystickBgPic));
            }
        }
        private bool _isShowLeft;

        /// <summary>
        /// IsShowLeft and IsShowRight are always set as an opposite pair, by InitJSData and by
        /// ExecuteGoJoyNav.
        /// </summary>
        public bool IsShowLeft
        {
            get => _isShowLeft;
            set
            {


                if (_isShowLeft == value)
                {
                    return;
                }


                _isShowLeft = value;
                RaisePropertyChanged(nameof(IsShowLeft));
            }
        }
        private bool _isShowRight;

        public bool IsShowRight
        {
            get => _isShowRight;
            set
            {


                if (_isShowRight == value)
                {
                    return;
                }


                _isShowRight = value;
                RaisePropertyChanged(nameof(IsShowRight));
            }
        }
        private DelegateCommand<string> _GoJoyNav;
        public DelegateCommand<string> GoJoyNav => _GoJoyNav ?? (_GoJoyNav = new DelegateCommand<string>(ExecuteGoJoyNav));

        /// <summary>
        /// The parameter "0" shows the left panel; any other value, including null, shows the right
        /// panel.
        /// </summary>
        void ExecuteGoJoyNav(string param)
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

    }
}
