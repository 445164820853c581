/*
 * Drives the cooler configuration page for the BS1, BS2 and BS2Pro device types. A static
 * background thread, started by StartService, reconnects the device about every 500 ms through the
 * shared factory sc and output object oc, sends pending configuration, polls temperature and
 * signal data, and refreshes the page held in inst. User actions write into the settings object
 * Input and save it with WriteableCache. They then either raise triggerConfig, which the next loop
 * pass or a direct ConfigAndRun call sends through the update list, or run a named device service
 * at once. Fan presets, lighting modes and colors, and the temperature-to-RPM curve use one-shot
 * timers or cancellable delays, so a burst of input sends one command. StartService must create oc
 * before a page is constructed, and SmartModeChecked ignores changes until _isInited is set.
 */
using BLEServiceController;
using BLEServiceController.Options;
using BLEServiceController.Service.Base;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Utils;
using TorsaRa.Common.Model;
using TorsaRa.Assets.Localization.Language;
using LibCommon.Utils;
using Middleware.Base;
using Middleware.ProductTest;
using Middleware.Base.Struct;
using Middleware.Base.Struct.FanSpeed;
using Middleware.Base.Struct.RGB;
using Middleware.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using TorsaRa.Views.bs1;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Util.Algorithm;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;
using Microsoft.Win32;
namespace TorsaRa.ViewModels.bs1;

[SuppressMessage("Usage", "VSTHRD100:避免 async void 方法")]
internal partial class BS1ConfigViewModel : BindableBase, IConfirmNavigationRequest, INavigationAware
{
    #region 视图模型

    /// <summary>
    /// 数据输出借口
    /// </summary>
    public static OutputCollection oc;

    /// <summary>
    /// 获取数据的类，方法类
    /// </summary>
    private static ServiceFactory sc;

    /// <summary>
    /// 获取数据的线程
    /// </summary>
    public static Thread t;
    
    /// <summary>
    /// 当前显示的视图model
    /// </summary>
    public static BS1ConfigViewModel inst;

    /// <summary>
    /// Wraps the name in PropertyChangedEventArgs and passes it to the Prism BindableBase overload,
    /// so setters using nameof and setters using RaisePropertyChanged both reach the same
    /// PropertyChanged event.
    /// </summary>
    private void OnPropertyChanged(string propertyName) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

    #region 同布尔变量
    /// <summary>
    /// 智能模式可用性
    /// </summary>
    public bool SmartModeUsable
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(SmartModeUsable));
        }
    }
    /// <summary>
    /// 连接失败主页面失效状态
    /// </summary>
    public bool SmartModeUnusable
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(SmartModeUnusable));
        }
    }
    #endregion

    #region 显示相关
    /// <summary>
    /// 显示的型号图片
    /// </summary>
    public string MainPic
    {
        get;
        set
        {
            // Ordinal comparison treats only an exact character match as unchanged; null and an
            // empty string count as different, so moving between them raises a change.
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(MainPic));
        }
    }
    /// <summary>
    /// 显示的型号图片的底图
    /// </summary>
    public string MainPicBg
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(MainPicBg));
        }
    }

    /// <summary>
    /// 主色
    /// </summary>
    public SolidColorBrush PrimaryColor
    {
        get;
        set
        {
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(PrimaryColor));
        }
    }

    /// <summary>
    /// 辅色
    /// </summary>
    public SolidColorBrush SecondaryColor
    {
        get;
        set
        {
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(SecondaryColor));
        }
    }

    /// <summary>
    /// 图片完整路径
    /// </summary>
    public string ImageFullPath
    {
        get;
        set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(ImageFullPath));
        }
    }

    /// <summary>
    /// 是否显示图片
    /// </summary>
    public bool ImageShown
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(ImageShown));
        }
    }

    /// <summary>
    /// 风扇模式颜色
    /// </summary>
    public SolidColorBrush[] FanSpeedModeColor
    {
        get;
        set
        {
            // Arrays compare by reference here, so assigning a new array with the same brushes
            // raises a change, while replacing one element of the existing array raises none.
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(FanSpeedModeColor));
        }
    }

    /// <summary>
    /// Set after the tables below are filled, so the constructor, SetRGBConfig and SetRGBConfigBS2
    /// can all call LoadRgbSpeed without rebuilding the dictionaries.
    /// </summary>
    private bool HasLoadRGBSpeed;

    /// <summary>
    /// Fills the lookups that turn the Low/Medium/High speed choice into the raw speed written into
    /// the RGB config: speed for BS1 modes, BS2Ppeed for BS2-series modes. Only Spray, Flowing and
    /// Breath get BS1 entries, and these are the only BS1 modes SetRGBConfig looks up; for example
    /// Spray at Medium gives 10 and Breath at High gives 15.
    /// </summary>
    private void LoadRgbSpeed()
    {
        if (HasLoadRGBSpeed) return;
        speed[RGBMode.Spray] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };
        // Flowing uses a slower scale than the other two BS1 effects: 2, 6 and 10 instead of 5, 10
        // and 15, so Flowing at Medium gives 6.
        speed[RGBMode.Flowing] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 2,
            [RGBSpeedMode.Medium] = 6,
            [RGBSpeedMode.High] = 10,
        };
        speed[RGBMode.Breath] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };
        // The flag is raised before the BS2 table is filled, but both halves run in this same
        // call, so any later call finds both tables complete.
        HasLoadRGBSpeed = true;
        //环bs2
        BS2Ppeed[BS2RGBMode.ColorReverse] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };
        BS2Ppeed[BS2RGBMode.Breath] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };//bs2和bs2pro
        BS2Ppeed[BS2RGBMode.Auto] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };
        BS2Ppeed[BS2RGBMode.BreathStreamer] = new Dictionary<RGBSpeedMode, ushort>
        {
            [RGBSpeedMode.Low] = 5,
            [RGBSpeedMode.Medium] = 10,
            [RGBSpeedMode.High] = 15,
        };
    }

    /// <summary>
    /// 循环发送的数据
    /// </summary>
    private void LoadCmd()
    {
        // These three services form the polling list that LoopTask hands to Run on every connected
        // pass, so they run about every 500 ms; Run stops at the first one that reports failure,
        // and the remaining ones wait for the next pass.
        always.Add("GetRssiService");
        always.Add("TemperatureService");
        always.Add("UpdateRGBIntelligentModeService");
    }

    /// <summary>
    /// 风扇速度发送列表
    /// </summary>
    private List<string> update = new();
    /// <summary>
    /// always holds the polling services run every pass; update holds the services ConfigAndRun
    /// runs when a configuration push is pending, and LoopTask adds UpdateRGBConfigService to it
    /// once the connected device is known not to be a plain BS2.
    /// </summary>
    private List<string> always = new();
    /// <summary>
    /// Speed tables keyed first by lighting mode and then by speed setting; LoadRgbSpeed fills
    /// them, and SetRGBConfig and SetRGBConfigBS2 read them.
    /// </summary>
    private Dictionary<RGBMode, Dictionary<RGBSpeedMode, ushort>> speed = new();
    private Dictionary<BS2RGBMode, Dictionary<RGBSpeedMode, ushort>> BS2Ppeed = new();
    /// <summary>
    /// Receives the current fan speed at the end of each connected loop pass; RefreshDashboard
    /// shows its Avg() as the rpm text, which smooths out jumps between single readings.
    /// </summary>
    private AvgStack fanSpeedAvg = new(10);

    /// <summary>
    /// Brightness debounce state: every brightness command replaces the pending action, and the
    /// timer handler runs it once on the UI thread after 500 ms without a new command, then clears
    /// both fields.
    /// </summary>
    private bool _isBrightnessDebouncing = false;
    private Action _pendingBrightnessAction = null;

    // 型号
    public string CurrentCoolerType;
    /// <summary>
    /// Last CPU temperature copied from oc by RefreshDashboard; it feeds both the temperature text
    /// and the gauge needle angle.
    /// </summary>
    public double Temperature;

    /// <summary>
    /// Snapshot of Input's fan speed mode, taken at construction, at suspend and on each
    /// disconnect; RepaireFanSpeedMode compares it with the switch and the device to put smart mode
    /// back after a resume.
    /// </summary>
    private static FanSpeedMode FanSpeedMode;
    /// <summary>
    /// Gates the SmartModeChecked setter, which drops every change while this is false. Suspend
    /// clears it; Init, LoadCacheFanSpeedMode, a successful reopen in ReConnectDevice and the
    /// no-device case of LoadCachedFanSpeedModeAsync set it.
    /// </summary>
    private static bool _isInited;
    /// <summary>
    /// Cleared by DisconnectReturn after a connected session, so the next connection reads firmware
    /// version, device type and update availability once more.
    /// </summary>
    private static bool IsHasDeviceInfo;
    /// <summary>
    /// Read by the service thread on every pass: StartService sets it, ForceOutService clears it,
    /// and while it is false the thread closes the factory instead of polling.
    /// </summary>
    private static bool EnableToConnect;
    
    #region 发送命令
    /// <summary>
    /// 加载配置显示显示
    /// </summary>
    /// <returns></returns>
    private async Task LoadCachedFanSpeedModeAsync()
    {
        // With no recognized device there is no cached mode to restore, but init is still marked
        // done so later SmartModeChecked changes are accepted.
        if (oc.ConnectBLEDeviceType == TestBLEDeviceType.INVALID)
        { _isInited = true;
            return;
        }
        // In smart mode the device is set to LevelFour and the switch is checked;
        // skipNextBtnUpdate then makes the next CheckAndUpdateFanSpeedModeBtn return early, so it
        // does not rewrite the mode just restored from Input.
        if (Input.FanSpeedConfig.FanSpeedMode == FanSpeedMode.SMART)
        {
            Input.SettingMode = FanSpeedDeviceMode.LevelFour;
            Output.DeviceMode = Input.SettingMode;
            SmartModeChecked = true;
            skipNextBtnUpdate = true;
            // 发送智能功能同步开关
            try { new Thread(_ => sc["UpdateFanSpeedService"].Run(ref oc)).Start();
                await Task.Delay(200);
            }
            catch (Exception) { }
            finally
            {
                IsOperatingFanSpeedMode=false;
            }
        }
        else
        {
            // In the manual branch the fixed-frequency button is checked and the buttons are
            // rebuilt from Output.DeviceMode; IsOperatingFanSpeedMode keeps the true value
            // LoadCacheFanSpeedMode gave it until a fan mode click's delay clears it.
            FixFreqChecked = true;

            CheckAndUpdateFanSpeedModeBtn();
        }
    }
    #endregion
    #endregion
    #endregion

    #region 颜色
    /// <summary>
    /// State shared by every instance. The suspend time and _wasSuspended are set on suspend.
    /// ConnectButNotOpen is raised after a reopen and cleared once LoopTask finds the device open.
    /// IsWired records the StartService argument.
    /// </summary>
    private static DateTime _lastSuspendTime = DateTime.MinValue;
    private static bool _wasSuspended = false;
    private static bool ConnectButNotOpen = true;
    private static bool IsWired = false;

    /// <summary>
    /// BS1 static color: SetRGBConfig writes this single color into the config when the BS1 mode is
    /// Static.
    /// </summary>
    public static Color SelectedColor = Color.Red;
    #endregion

    /// <summary>
    /// Backing value of FanSpeedApplyColor; IsDefaultFanSpeed switches it between a grey and this
    /// initial color.
    /// </summary>
    private string _FanSpeedApplyColor = "#3E95FF";
    
    /// <summary>
    /// 宝石绿 GA10.3.5的风扇模式选中
    /// </summary>
    private string _FanSpeedModeBackground = "#00A894";
    
    /// <summary>
    /// 安静模式 GA10.3.5的风扇模式选中
    /// </summary>
    private string _FanSpeedModeBackground2 = "#00A894";
    
    /// <summary>
    /// 风扇模式GA10.3.5的图标
    /// </summary>
    private string _FanSpeedModeImageIcon = "/Assets/Resources/icon/bsconfig/silent-icon.png";

    /// <summary>
    /// Set by HandleSystemResume together with the reset of the connection flags.
    /// </summary>
    private static bool _needReloadConfigAfterResume = false;

    #region 为BS1配置的数据

    /// <summary>
    /// 是否已经生成初始数据
    /// </summary>
    private bool IsInitTempature = false;

    /// <summary>
    /// 最小RPM
    /// </summary>
    private int MinRPM = 1300;
    /// <summary>
    /// 最大RPM
    /// </summary>
    private int MaxRPM = 3000;

    /// <summary>
    /// 当前功率模式的最大RPM上限
    /// </summary>
    private int CurrentPowerModeMaxRPM = 4000;

    #endregion

    #region BS2配置数据
    /// <summary>
    /// -1 means no color swatch is selected; DeleteColor, ColorSelectorValue and ExecuteColorClick
    /// each check the index against SelectedColors before writing.
    /// </summary>
    private int _selectedColorIndex = -1;

    /// <summary>
    /// 构造函数
    /// </summary>
    public BS1ConfigViewModel()
    {
        // Registers this page as the one the static service thread and the static helpers update;
        // the most recently constructed instance replaces any earlier one.
        inst = this;
        //初始化所有的条件
        Output = oc;
        // The page starts from the empty dashboard ("--" temperature, 0 rpm, needle at -140) until
        // the first loop pass fills it.
        SetDefaultDisplay();
        SyncUpRGBConfigCache();
        LoadRgbSpeed();
        LoadCmd();
        SelectedColors = [];

        // These writes go to the backing fields, not the properties, so they raise no change and
        // do not reach UpdateFanModeSettings, which would run ConfigAndRun during construction.
        _FanSpeedSilentMode = 1;//代表自动档，没有静音速度
        _FanSpeedStandardMode = 1;
        _FanSpeedPerformanceMode = 1;
        _FanSpeedTurboMode = 1;
        // AutoReset false makes the timer one-shot: each Stop/Start pair restarts the 500 ms wait,
        // so only the last input of a burst reaches the handler.
        _fanSpeedDebounceTimer = new Timer(500); // 500ms 去抖
        _fanSpeedDebounceTimer.AutoReset = false;
        _fanSpeedDebounceTimer.Elapsed += FanSpeedDebounceTimer_Elapsed;
        // 初始化RGB亮度防抖定时器
        _brightnessDebounceTimer = new Timer(500); // 500ms 去抖
        _brightnessDebounceTimer.AutoReset = false;
        // System.Timers raises Elapsed on a thread-pool thread, so the pending action runs through
        // Dispatcher.Invoke on the UI thread; it is cleared after running, so a later expiry with
        // no new command does nothing.
        _brightnessDebounceTimer.Elapsed += (sender, e) =>
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (_pendingBrightnessAction != null)
                {
                    _pendingBrightnessAction();
                    _pendingBrightnessAction = null;
                }
                _isBrightnessDebouncing = false;
            });
        };
        // Runs after SyncUpRGBConfigCache, so TwinkleColorList and SelectedColors match the modes
        // just read from Input.
        SyncUpColorList();

        // 订阅系统电源状态变化事件
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        // The snapshot is taken before the 2000 ms repair is scheduled, so the repair compares the
        // switch and the device against the mode stored at construction.
        FanSpeedMode = Input.FanSpeedConfig.FanSpeedMode;
        RepaireFanSpeedMode(2000);
    }

    // 添加系统唤醒后重新初始化连接的方法
    private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        try
        {
            // Suspend records the time, marks the suspend, clears _isInited so SmartModeChecked
            // ignores changes while the device is away, and snapshots the fan mode; Resume
            // schedules the 12 s repair only after a suspend has been seen.
            switch (e.Mode)
            {
                // _wasSuspended is cleared only by HandleSystemResume, so once a suspend has been
                // seen every later resume schedules the repair.
                case PowerModes.Resume:
                    FLog.d("System resuming from suspend mode entry");
                    if (_wasSuspended)
                    {
                        RepaireFanSpeedMode();
                    }
                    break;
                case PowerModes.Suspend:
                    FLog.d("System entering suspend mode");
                    _lastSuspendTime = DateTime.Now;
                    _wasSuspended = true;
                    // 系统进入睡眠状态前的处理
                    _isInited = false;
                    FanSpeedMode = Input.FanSpeedConfig.FanSpeedMode;
                    break;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and dropped, so none escapes into the SystemEvents callback.
            FLog.LogException(ex);
        }
    }
    /// <summary>
    /// Waits delayTimes ms (12000 by default, 2000 from the constructor) on a thread-pool
    /// continuation. It then acts only when the snapshot says SMART and either the switch is
    /// unchecked or the device reports another mode. In that case it sets LevelFour on Input and
    /// Output and checks the switch on the UI thread. The setter ignores that write while _isInited
    /// is false, so the switch moves only if initialization has happened by then.
    /// </summary>
    private void RepaireFanSpeedMode(int delayTimes = 12000)
    {

        Task.Delay(delayTimes).ContinueWith(_ =>
        {
            FLog.d("System resuming from suspend mode 12s:"+ FanSpeedMode + SmartModeChecked+ oc.FanSpeedMode);
            // Example: a SMART snapshot with the switch checked but oc.FanSpeedMode at MANUAL
            // still triggers the repair, while a MANUAL snapshot never does.
            if(FanSpeedMode ==FanSpeedMode.SMART && (!SmartModeChecked || oc.FanSpeedMode!= FanSpeedMode.SMART))
            {
                FLog.d("System resuming from suspend mode fix");
                Input.SettingMode = FanSpeedDeviceMode.LevelFour;
                Output.DeviceMode = Input.SettingMode;
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    SmartModeChecked = true;
                });
            }
        });
    }

    /// <summary>
    /// Static reset for a resume: with a page present it clears _isInited and IsDeviceOpen,
    /// requests a config reload and flips a connected page to disconnected, so the next loop pass
    /// runs its first-connection branch again; without a page only _wasSuspended is cleared.
    /// </summary>
    private static void HandleSystemResume()
    {
        try
        {
            FLog.d("Handling system resume - forcing device reconnection check");


            // 强制重新检查设备连接状态
            if (inst != null)
            {
                _isInited = false;
                IsDeviceOpen = false;
                _needReloadConfigAfterResume = true;
                
                // 如果当前有活跃连接，触发重新连接
                if (inst.Connected)
                {
                    inst.Connected = false;
                    inst.Disconnected = true;
                }
            }
            
            // 重置睡眠状态标志
            _wasSuspended = false;
        }
        catch (Exception ex)
        {
            FLog.LogException(ex);
        }
    }
    /// <summary>
    /// One-shot guard, set after a mode is chosen locally (smart switch, manual level, cached smart
    /// load) so the next CheckAndUpdateFanSpeedModeBtn returns without rewriting buttons and Input
    /// from Output.DeviceMode.
    /// </summary>
    private bool skipNextBtnUpdate;


    /// <summary>
    /// Init is marked done before the cached load is queued, so a SmartModeChecked write made by
    /// that load passes the setter's _isInited check.
    /// </summary>
    public void Init()
    {
        _isInited = true;
        // 初始化时加载缓存的风扇速度模式
        LoadCacheFanSpeedMode();
    }

    #region 风扇高低转速
    /// <summary>
    /// Raises IsOperatingFanSpeedMode, which keeps LoopTask from running its LevelFour sync, then
    /// queues the async load. _isInited is set before the queued load runs, so its SmartModeChecked
    /// write is accepted. Init calls this method, and so does the UI work queued after every
    /// successful reopen.
    /// </summary>
    private void LoadCacheFanSpeedMode()
    {
        IsOperatingFanSpeedMode = true;
        // BeginInvoke with a Func<Task> starts the async load on the UI thread without waiting for
        // it, so the caller continues at once.
        Application.Current.Dispatcher.BeginInvoke(new Func<Task>(LoadCachedFanSpeedModeAsync));
        _isInited = true;

    }
    #endregion

    /// <summary>
    /// 启动服务
    /// </summary>
    public static void StartService(bool isWired = false)
    {
        // All setup runs synchronously on the UI thread through Invoke. oc, sc and the thread are
        // each created only once. A later call only updates IsWired and turns connecting back on
        // for the thread that is already running.
        Application.Current.Dispatcher.Invoke(() =>
        {
            IsWired=isWired;
            EnableToConnect = true;
            if (oc == null) oc = new OutputCollection();
            if (sc == null)
            {
                // The factory is created with oc; services read and write that object through
                // Run(ref oc), and its logging is switched off.
                sc = new ServiceFactory(oc);
                sc.DisableLog();
            }

            if (t == null)
            {
                // The loop ends only when Close is set. Each enabled pass runs LoopTask and sleeps
                // 500 ms. LoopTask is async void, so the call returns to this loop at its first
                // unfinished await, and the rest of that pass continues on the thread pool.
                t = new Thread(() =>
                  {
                      try
                      {
                          while (!Close)
                          {
                              // While ForceOutService has disabled connecting, each pass closes
                              // the factory instead of polling.
                              if (!EnableToConnect)
                              {
                                  sc.Close();
                              }
                              else
                              {
                                  LoopTask();
                                  Thread.Sleep(500);
                              }
                          }
                      }
                      catch (Exception e)
                      {
                          // An exception that reaches this catch, for example one thrown by
                          // sc.Close, is written to the console and ends the thread.
                          Console.WriteLine(e);
                      }
                  });
                // A background thread does not keep the process alive when the application exits.
                t.IsBackground = true;
                t.Start();
            }
        
        });
    }

    /// <summary>
    /// 更细连接状态颜色标识
    /// </summary>
    /// <param name="c"></param>
    private static void UpdateConnectStatusColor(System.Windows.Media.Color c)
    {
        // Returns at once when there is no Application, as in the designer; otherwise the brush is
        // created and assigned on the UI thread, so it belongs to the thread that renders it.
        // LoopTask passes red when a firmware update exists and transparent otherwise.
        if (System.Windows.Application.Current == null)
        {
            // 在设计器环境中运行时Current为null
            return;
        }
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            MainWindowViewModel.GetInstance().BS1DeviceOpenStatusBrush = new SolidColorBrush(c);
        });
    }

    /// <summary>
    /// 更新左侧dock展示图
    /// </summary>
    /// <param name="ocIpId"></param>
    private static void UpdateBs1DockImage(ushort ocIpId)
    {
        if (System.Windows.Application.Current == null)
        {
            // 在设计器环境中运行时Current为null
            return;
        }
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            // The IP id selects the BS1 image folder: 1 gives bs1eva, 2 gives bs2proeva, and any
            // other value gives bs1.
            var prefix = ocIpId switch
            {
                1 => "bs1eva",
                2 => "bs2proeva",
                _ => "bs1",
            };
            var tmp = MainWindowViewModel.GetInstance();
            // BS2 and BS2Pro have fixed images, while BS1 and any other type use the prefix
            // folder; for example IP id 1 on a BS1 gives the bs1eva dock image.
            tmp.BS1MainPic = oc.ConnectBLEDeviceType switch
            {
                TestBLEDeviceType.BS1 => $"/Assets/Resources/product/{prefix}/bs1-dock-info-mark.png",
                TestBLEDeviceType.BS2 => "/Assets/Resources/product/bs2/dock-info-mark.png",
                TestBLEDeviceType.BS2Pro => "/Assets/Resources/product/bs2pro/dock-info-mark.png",
                _ => $"/Assets/Resources/product/{prefix}/bs1-dock-info-mark.png"
            };

            // IP id 2 replaces the image chosen above for every device type and also makes the IP
            // marker visible on the current page.
            if (ocIpId == 2)//bs2proeva
            {
                MainWindowViewModel.GetInstance().BS1MainPic = $"/Assets/Resources/product/bs2proeva/dock-info-mark.png";
                if (inst != null) inst.IsIpVisible = Visibility.Visible;
            }
        });
    }
    #region BS1
    #region 状态机 从上到下顺序进行，一旦不通过则会回到第一步从新开始
    #region 检查是否有设备连接

    /// <summary>
    /// 检查设备连接与否
    /// </summary>
    /// <returns></returns>
    private static bool DisconnectReturn()
    {
        // Without a page there is nothing to mark, so the static flags are left unchanged and
        // false is returned.
        if (inst == null)
        {
            return false;
        }
        // Only a session shown as connected posts the disconnect report, built from oc in the
        // shared cooler-info record; IsHasDeviceInfo is then cleared so the next connection reads
        // firmware and type again.
        if (inst.Connected)
        {
            DataReport.GetFDGCoolerInfo().deviceCode = "bs1";
            DataReport.GetFDGCoolerInfo().connectType = oc.ConnectType == 1 ? "USB" : "BLE";
            DataReport.GetFDGCoolerInfo().deviceId = oc.IpId;
            // BitConverter.ToString gives dash-separated hex pairs, and replacing the dashes
            // yields a colon form such as 0A:1B:2C:3D:4E:5F.
            DataReport.GetFDGCoolerInfo().Uid = BitConverter.ToString(oc.MacAddress).Replace("-", ":");
            DataReport.GetFDGCoolerInfo().firmwareVersion = FirmwareVersion2Str(oc.FirmwareVersion);
            DataReport.GetFDGCoolerInfo().runMode = oc.DeviceMode.ToString();
            DataReport.GetFDGCoolerInfo().rgbMode = Input.RGBMode.ToString();
            DataReport.LannomexPostCoolerInfoEvent("断开");
            IsHasDeviceInfo = false;

        }
        // The page switches to its disconnected state, and the fan mode snapshot is refreshed so
        // RepaireFanSpeedMode compares against the current stored mode.
        inst.Disconnected = true;
        inst.Connected = false;
        IsDeviceOpen = false;
        FLog.d("DisconnectReturn _isInited:" + _isInited);
        FanSpeedMode = Input.FanSpeedConfig.FanSpeedMode;
        // The result is false on every path, so callers such as CheckBlueToothOpen can return it
        // directly as the failed state.
        return false;
    }
    /// <summary>
    /// 是否被连接且打开 是被BLEServiceController判断的结果是当前设备是否打开
    /// </summary>
    public static bool IsDeviceOpen { get; private set; }
    #endregion
    /// <summary>
    /// Lower-case name of the connected device type, set once per session by LoopTask; it goes to
    /// NpsNavigator and is sent as device_type in the server IP id query.
    /// </summary>
    public string CurrentDeviceType
    {
        get
        {
            return currentDeviceType;
        }
        set
        {
            if (string.Equals(currentDeviceType, value, StringComparison.Ordinal)) return;

            currentDeviceType = value;
            OnPropertyChanged(nameof(CurrentDeviceType));
        }
    }
    private string currentDeviceType;

    /// <summary>
    /// 检查是否可以连接
    /// </summary>
    /// <returns></returns>
    private static bool CheckConnect()
    {
        // Always allows connecting.
        return true;
    }

    #region 获取服务器DeviceId的方法
    /// <summary>
    /// One pass of the service loop. It reopens the link if needed and confirms it, and ends with
    /// DisconnectReturn if the link is still down. On the first connected pass it reports the
    /// connection and reads the identity. It then sends any pending config, runs the polling list,
    /// checks the IP id with the server, syncs the smart fan table and refreshes the page. Any
    /// exception ends the pass silently, and the next pass starts from the top.
    /// </summary>
    private static async void LoopTask()
    {
        try
        {
            // ReConnectDevice returns false only when the device is not connected and Open did not
            // succeed, so the pass stops before using a closed link.
            if (!ReConnectDevice())
                return;
            // CheckBLEConnect refreshes oc's connected and open flags; the static IsDeviceOpen
            // copies the open flag for code outside this loop.
            sc["CheckBLEConnect"].Run(ref oc);
            IsDeviceOpen = oc.IsDeviceOpen;
            if (!oc.IsDeviceConnected || !IsDeviceOpen)
            {
                // A second reopen attempt within the same pass; its result is not used, because
                // the flags are checked again on the next line.
                ReConnectDevice();
            }
            if (!oc.IsDeviceConnected || !IsDeviceOpen)
            {
                DisconnectReturn();
                return;
            }
            // Reaching this point means the link is both connected and open, so the reopen marker
            // is cleared.
            ConnectButNotOpen = false;
            if (inst == null)
                return;
            // First connected pass of a session: the IP id is read without reporting it to the
            // server, the connect report is posted, and the MAC is stored in Input.
            if (!inst.Connected)
            {
                sc["GetIpIdService"].Run(ref oc); // 得到ipId但是不返回给服务器
                DataReport.GetFDGCoolerInfo().deviceCode = "bs1";
                DataReport.GetFDGCoolerInfo().connectType = oc.ConnectType == 1 ? "USB" : "BLE";
                DataReport.GetFDGCoolerInfo().deviceId = oc.IpId;
                DataReport.GetFDGCoolerInfo().Uid = BitConverter.ToString(oc.MacAddress).Replace("-", ":");
                DataReport.GetFDGCoolerInfo().firmwareVersion = FirmwareVersion2Str(oc.FirmwareVersion);
                DataReport.GetFDGCoolerInfo().runMode = oc.DeviceMode.ToString();
                DataReport.GetFDGCoolerInfo().rgbMode = Input.RGBMode.ToString();
                DataReport.LannomexPostCoolerInfoEvent("连接");
                Input.MacAddress = oc.MacAddress;
            }
            // Device details are read once per session; IsHasDeviceInfo stays true until
            // DisconnectReturn clears it, and an INVALID type skips this block.
            if (!IsHasDeviceInfo && oc.ConnectBLEDeviceType != TestBLEDeviceType.INVALID)
            {
                IsHasDeviceInfo = true;
                MainWindowViewModel.GetInstance().BS1FirmwareVersion = FirmwareVersion2Str(oc.FirmwareVersion);

                MainWindowViewModel.GetInstance().BsDeviceType = oc.ConnectBLEDeviceType.ToString();

                // After this await the rest of the pass runs on a thread-pool thread, while the
                // service thread has already gone on to its 500 ms sleep and may start the next
                // pass.
                bool usable = await FirmwareService.IsUpdated(oc.ConnectBLEDeviceType.ToString(), "ch571", FirmwareVersion2Str(oc.FirmwareVersion)).ConfigureAwait(false);
                MainWindowViewModel.GetInstance().IsBSUpdateAvailable = usable;
                // Red marks an available firmware update on the connection status; otherwise the
                // marker is transparent.
                if (usable) { UpdateConnectStatusColor(Colors.Red); } else { UpdateConnectStatusColor(Colors.Transparent); }
                // Every type except plain BS2 gets UpdateRGBConfigService in the update list; the
                // Contains check stops it from being added again after a reconnect.
                if (oc.ConnectBLEDeviceType != TestBLEDeviceType.BS2)
                {
                    if (!inst.update.Contains("UpdateRGBConfigService"))
                    {
                        inst.update.Add("UpdateRGBConfigService");
                    }
                }
                inst.CurrentDeviceType = oc.ConnectBLEDeviceType.ToString().ToLower();
                inst.CurrentCoolerType = oc.ConnectBLEDeviceType.ToString();
                //亚健康通知 方法自动调用
                NpsNavigator.UpdateDisplay(inst.CurrentDeviceType);
            }
            // Connected is set before ConfigAndRun and Run(always); ConfigAndRun sends only if
            // triggerConfig was raised, while the polling list runs on every connected pass.
            inst.Disconnected = false;
            inst.Connected = true;
            inst.ConfigAndRun();
            inst.Run(inst.always);
            // 1. 获取设备Ipid
            if (!string.IsNullOrEmpty(inst.CurrentDeviceType) && inst.CurrentDeviceType != "bs2proip") // bs2pro的ipid不需要服务器校验，每个都是固定的
            {
                // 这个判断的是当前实例而不是输入接口的状态
                if (Input.lastCheckTimestamp < TimeUtil.GetIntDateNow())
                {
                    // The server is queried only while Input.lastCheckTimestamp is below
                    // TimeUtil.GetIntDateNow(). The timestamp is written after every attempt,
                    // including one that returns -1, so the next query waits until GetIntDateNow
                    // returns a larger value. A non-negative id that differs from oc's is stored
                    // and pushed, saved, sent to the device, read back, and followed by a reopen.
                    var deviceId = await ReadDeviceId(oc.MacAddress, inst.CurrentDeviceType).ConfigureAwait(false);
                    if (deviceId >= 0 && oc.IpId != deviceId)
                    {
                        Input.IpId = deviceId;
                        SetConfig();
                        WriteableCache<InputCollection>.WriteConfig();
                        sc["SetIpIdService"].Run(ref oc);
                        sc["GetIpIdService"].Run(ref oc);
                        ReConnectDevice();
                    }
                }
                Input.lastCheckTimestamp = TimeUtil.GetIntDateNow();
            }

            // 2. 板子风扇模式列表与本地缓存同步
            if (Input.SettingMode == FanSpeedDeviceMode.LevelFour && 
                !inst.IsOperatingFanSpeedMode &&
                inst.FanSpeedLevel != FanSpeedDeviceMode.FixedFrequency
                &&_isInited)
            {
                try
                {
                    // The smart fan table is synced on a pass only when Input is on LevelFour, no
                    // fan mode click is inside its 2000 ms window, FanSpeedLevel is not
                    // FixedFrequency and init is done; a failure is ignored and the sync is tried
                    // again on the next pass.
                    sc["UpdateFanSpeedService"].Run(ref oc);
                }
                catch (Exception) { }
            }

            // The current speed is pushed before UpdateDisplay queues RefreshDashboard, so the
            // average shown includes this pass's reading.
            inst.fanSpeedAvg.Push(inst.Output.FanSpeedConsultResult.CurrentSpeed);
            inst.UpdateDisplay();
            // An Input.IpIdLocal of -1 means no local value, and the IP id read from the device
            // picks the dock image instead.
            UpdateBs1DockImage((ushort)(Input.IpIdLocal != -1 ? Input.IpIdLocal : oc.IpId));
            inst.Output = oc; // 刷新界面
        }
        catch (Exception) { }
    }

    /// <summary>
    /// 向服务器查询设备的ipId
    /// </summary>
    private static async Task<int> ReadDeviceId(byte[] ocMacAddress, string deviceType)
    {
        // Queries the server with the colon-formatted MAC and the device type and returns
        // data.is_ip as an int. It returns -1 when a status field is present and non-zero, when
        // data is missing, or when the request or parsing throws. Thrown errors are logged locally
        // and also sent to the error log service.
        HttpClient httpClient = new HttpClient();
        try
        {
            string url = "https://api.vendor.example/api/IpModel/determine?mac=" + BitConverter.ToString(ocMacAddress).Replace("-", ":") + "&device_type=" + deviceType;
            string apiResult = await httpClient.GetStringAsync(url);
            JObject obj = (JObject)JsonConvert.DeserializeObject(apiResult);
            // A reply without a status field is treated as success; only a present non-zero status
            // rejects it.
            if (obj.ContainsKey("status") && (int)obj["status"] != 0) return -1;
            if (!CheckNotNull(obj, "data")) return -1;
            return (int)obj["data"]["is_ip"];
        }
        catch (Exception ex)
        {
            FLog.LogException(ex);
            ALiErrLogUtils.SendLogToServer(ex);
            return -1;
        }
    }

    /// <summary>
    /// Returns false when the key is absent; otherwise the indexer result decides.
    /// </summary>
    private static bool CheckNotNull(JObject o, string key)
    {
        if (!o.ContainsKey(key)) return false;
        return o[key] != null;
    }
    #endregion
#endregion
    #region 众多数据

    /// <summary>
    /// 是否有蓝牙开启
    /// </summary>
    public static bool IsBlueToothOpen { get; private set; }

    /// <summary>
    /// 是否有蓝牙开启
    /// </summary>
    /// <returns></returns>
    public static bool CheckBlueToothOpen()
    {
        // Only BLE connections check the adapter. With the adapter off the result is false either
        // way: if the device was open, DisconnectReturn runs and returns false, and if not, &&
        // stops before calling it.
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.BLE)
        {
            sc["CheckBlueToothOpen"].Run(ref oc);
            IsBlueToothOpen = oc.IsBlueToothOpen;
            if (!IsBlueToothOpen)
                return IsDeviceOpen && DisconnectReturn();
        }
        return true;
    }

    /// <summary>
    /// 更新DeviceType
    /// </summary>
    public string DeviceMode
    {
        get
        {
            return _deviceMode;
        }
        set
        {
            if (string.Equals(_deviceMode, value, StringComparison.Ordinal)) return;
            _deviceMode = value;
            RaisePropertyChanged("DeviceMode");
        }
    }
    private string _deviceMode;

    /// <summary>
    /// 重新更新设备
    /// </summary>
    /// <returns></returns>
    private static bool ReConnectDevice()
    {
        // First lets the error-reopen service recover the link, and a connected result ends here
        // with true. Otherwise the mode drops to FixedFrequency and Open is tried. On success the
        // UI restore is queued, and firmware version, MAC and link state are read synchronously
        // before true is returned. A NotImplementedException from Open counts as failure; any
        // other exception goes to the caller, whose catch ends the pass.
        sc["BLEErrorReopenService"].Run(ref oc);
        if (oc.IsDeviceConnected)
            return true;
        oc.DeviceMode = FanSpeedDeviceMode.FixedFrequency;
        try
        {
            if (sc.Open())
            {
                // Queued on the UI thread: reload the cached fan mode, switch lighting on or off
                // to match the stored mode, force the temperature curve to be rebuilt, and request
                // a configuration push.
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (inst != null)
                    {
                        inst.LoadCacheFanSpeedMode();
                        if (oc.ConnectBLEDeviceType == TestBLEDeviceType.BS1) //bs1
                        {
                            if (Input.RGBMode == RGBMode.Off)
                                sc["RGBSetOffService"].Run(ref oc);
                            else sc["RGBSetOnService"].Run(ref oc);
                        }
                        else //bs2
                        {
                            // The mode is read once into a local: the smart BS2 mode while the
                            // switch is checked, the normal one otherwise.
                            BS2RGBMode currentRGBMode = inst.SmartModeChecked ? Input.BS2SmartRGBMode : Input.BS2RGBMode; // 锁定当前模式
                            if (currentRGBMode == BS2RGBMode.Off)
                                sc["RGBSetOffService"].Run(ref oc);
                            else
                                sc["RGBSetOnService"].Run(ref oc);
                        }
                        // Clearing IsInitTempature makes the next RefreshDashboard rebuild the
                        // curve and preset labels for the reopened device.
                        inst.IsInitTempature = false;
                    }
                    ConnectButNotOpen = true;
                    TriggerConfig();
                });
                // 立刻执行一次耗时较长的单次命令
                sc["GetFirmwareVersionService"].Run(ref oc);
                sc["GetMacAddressService"].Run(ref oc);
                sc["CheckBLEConnect"].Run(ref oc);
                
                // Init is marked done here as well, so the SmartModeChecked write from the queued
                // cached load is accepted even if that work runs before Init is called.
                _isInited = true;
                Thread.Sleep(50); // 延迟一定时间避免发送过快
                return true;
            }
        }
        catch (NotImplementedException) { }
        return false;
    }


    /// <summary>
    /// 有配置需要下发
    /// </summary>
    static bool triggerConfig;
    /// <summary>
    /// Only raises the flag; ConfigAndRun sends on the next loop pass or on a direct call, so
    /// several changes inside one 500 ms pass are sent together once.
    /// </summary>
    public static void TriggerConfig()
    {
        triggerConfig = true;
    }

    /// <summary>
    /// 用于非刷新界面的下发命令 不能被频繁调用
    /// </summary>
    private void ConfigAndRun()
    {
        // Consumes triggerConfig. For BS2 and BS2Pro it writes the RGB config for the smart or
        // normal mode, pushes Input and runs the update list 50 ms later on a thread-pool
        // continuation. BS1 writes its RGB config and runs the list at once unless the device is
        // in LevelThree, where nothing is sent. The flag is cleared in every branch, including the
        // LevelThree case.
        if (!triggerConfig)
            return;
        if (IsBS2Serial || IsBS2ProSerial)
        {
            SetRGBConfigBS2(SmartModeChecked);
            SetConfig();
            Task.Delay(50).ContinueWith(t =>
            {
                Run(update);
            });
        }
        else if (Output.DeviceMode != FanSpeedDeviceMode.LevelThree)
        {
            SetRGBConfig();
            SetConfig();
            Run(update);//界面需要使用当前最新数据
        }
        triggerConfig = false;
    }


    /// <summary>
    /// 设置结构数据
    /// </summary>
    private void SyncUpRGBConfigCache()
    {
        // Copies stored RGB settings into the bound properties. BS1 selects its mode index. Other
        // series select the normal and smart BS2 indices and then refresh the BS2 panels, which
        // also sends lighting on/off and requests a push.
        LightScale = Input.RGBConfig.LightScale;
        SpeedMode = Input.RGBSpeedMode;
        if (IsBS1Serial)
        {
            RGBModeSelectedIndex = (int)Input.RGBMode;
        }
        else
        {
            RGBBS2ModeSelectedIndex = (int)Input.BS2RGBMode;
            RGBBS2SmartModeSelectedIndex = (int)Input.BS2SmartRGBMode;
            SetRGBModeVisibilityBS2();//所有出厂模式都确保可用
        }
    }

    /// <summary>
    /// 同步颜色配置
    /// </summary>
    public void SyncUpColorList()
    {
        // Runs synchronously on the UI thread because SelectedColors is a bound collection;
        // TwinkleColorList receives the BS1 palette and SelectedColors the colors of the current
        // BS2 mode.
        Application.Current.Dispatcher.Invoke(() =>
        {
            TwinkleColorList = Input.RGBConfig.ToColorList(Input.RGBMode, 0);
            UpdateColorList(SmartModeChecked);
        });
    }

    /// <summary>
    /// Rebuilds SelectedColors from the stored list of the smart or normal BS2 mode. Each entry
    /// becomes an opaque color, because FromArgb with three bytes sets alpha to 255. A new
    /// collection is assigned, so the setter re-announces the commands that read it.
    /// </summary>
    public void UpdateColorList(bool isSmart = false)
    {
        List<Color> colors = [];
        BS2RGBMode rGBMode = isSmart ? Input.BS2SmartRGBMode : Input.BS2RGBMode;
        foreach (RGBColor color in Input.RGBConfig.ExtRGBConfig[rGBMode].ColorList)
        {
            colors.Add(Color.FromArgb(color.R, color.G, color.B));
        }
        SelectedColors = [.. colors];
    }

    /// <summary>
    /// The two To overloads convert between System.Drawing and WPF colors and keep all four
    /// channels, alpha included.
    /// </summary>
    public static System.Drawing.Color To(System.Windows.Media.Color c)
    {
        return Color.FromArgb(c.A, c.R, c.G, c.B);
    }


    public static System.Windows.Media.Color To(System.Drawing.Color c)
    {
        return new System.Windows.Media.Color { A = c.A, R = c.R, G = c.G, B = c.B, };
    }

    /// <summary>
    /// 配合run后续的参数，发送了相关的数据
    /// </summary>
    private void SetRGBConfig()
    {
        // BS1 only: Spray, Flowing and Breath take their palette from TwinkleColorList and a speed
        // from the table (Flowing at Low gives 2), Static writes SelectedColor, and Auto and Off
        // change nothing. The settings are saved on every call, whatever the series.
        RGBConfig cfg = Input.RGBConfig;
        LoadRgbSpeed();
        // 出厂
        if (IsBS1Serial)//bs1
        {
            switch (Input.RGBMode)
            {
                case RGBMode.Spray:
                case RGBMode.Flowing:
                case RGBMode.Breath:
                    cfg.SetColor(TwinkleColorList, Input.RGBMode);
                    cfg.SetSpeed(speed[Input.RGBMode][SpeedMode]);
                    break;
                case RGBMode.Auto:
                    break;
                case RGBMode.Static:
                    cfg.SetColor(SelectedColor, false);
                    break;
                case RGBMode.Off:
                    break;
            }
        }
        WriteableCache<InputCollection>.WriteConfig();
    }
    #region 配置并且应该立刻执行,比如滑动条，或者选择改变
    /// <summary>
    /// 配合run后续的参数，发送了相关的数据,同时视情况发送rgb模式
    /// </summary>
    private void SetRGBConfigBS2(bool isSmartMode = false)
    {
        // Uses the smart or normal BS2 mode. For BS2Pro it writes the mode-specific speed and
        // colors into the shared config; for example ColorReverse at High gives speed 15. For any
        // mode except Off, the page's colors are then stored as that mode's color list, and the
        // settings are saved.
        var cfg = Input.RGBConfig;
        LoadRgbSpeed();
        BS2RGBMode RGBMode = isSmartMode ? Input.BS2SmartRGBMode : Input.BS2RGBMode;
        if (IsBS2ProSerial) // BS2Pro特有逻辑
        {
            // A list copy of the bound colors is what the BS2Pro config setters receive.
            var colors = SelectedColors.ToList();
            switch (RGBMode)
            {
                case BS2RGBMode.Off: //彻底关灯指令已经被推翻
                    break;
                case BS2RGBMode.BreathStreamer://循环streamer
                    cfg.SetSpeed(BS2Ppeed[RGBMode][SpeedMode]);
                    cfg.SetStreamerColors();
                    break;
                case BS2RGBMode.ColorReverse://同心圆
                    cfg.SetSpeed(BS2Ppeed[RGBMode][SpeedMode]);
                    cfg.SetRotateColors(colors);
                    break;
                case BS2RGBMode.Breath://呼吸
                    cfg.SetSpeed(BS2Ppeed[RGBMode][SpeedMode]);
                    cfg.SetColor(colors, RGBMode);
                    break;
                case BS2RGBMode.Smart://幻彩。组成应该跟经典一样
                    cfg.SetColor(colors, RGBMode);
                    break;
                case BS2RGBMode.AccumulateColor://累彩
                    cfg.SetMultiColors(colors);
                    break;
            }
        }

        // Off leaves its stored color list untouched; every other mode has its list replaced by
        // the page's current colors.
        if (RGBMode != BS2RGBMode.Off)
            Input.RGBConfig.ExtRGBConfig[RGBMode].ColorList = new List<Middleware.Base.Struct.RGB.RGBColor>(SelectedColors.Select(color => new Middleware.Base.Struct.RGB.RGBColor
            {
                R = color.R,
                G = color.G,
                B = color.B
            }));

        WriteableCache<InputCollection>.WriteConfig();
    }
    #endregion
    /// <summary>
    /// 更新界面
    /// </summary>
    void UpdateDisplay()
    {
        // Queues RefreshDashboard without waiting, so the service pass is not held up by
        // rendering; nothing is queued when no Application exists, as in the designer.
        if (System.Windows.Application.Current == null)
        {
            // 在设计器环境中运行时Current为null
            return;
        }
        try
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(RefreshDashboard));
        }
        catch (Exception) { }
    }

    #endregion

    #region 析构与回收
    /// <summary>
    /// Runs on the finalizer thread if the instance is collected: it unsubscribes from power
    /// events, clears inst so static code stops reaching this page, and saves the settings.
    /// </summary>
    ~BS1ConfigViewModel()
    {
        // 取消事件订阅
        SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        inst = null;
        WriteableCache<InputCollection>.WriteConfig();
    }
    #endregion

    #region 9. 运行一组动作
    /// <summary>
    /// 运行一组动作
    /// </summary>
    /// <param name="cmd"></param>
    /// <returns></returns>
    private bool Run(List<string> cmd)
    {
        // Runs each named service in order against output. At the first one that returns false it
        // logs the name and returns false, and the rest are skipped. An exception from a service
        // is swallowed and the method returns true. After a full successful run on BS1, a change
        // named Run is raised synchronously on the UI thread.
        try
        {
            foreach (string c in cmd)
            {
                // Passing output by ref lets a service replace the object this field refers to;
                // the field starts as oc, assigned through Output in the constructor.
                if (!sc[c].Run(ref output))
                {
                    sc.Log.Error(this, 0, " <!> " + c + " failed, exit");
                    return false;
                }
            }
            if (IsBS1Serial)//bs1
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    RaisePropertyChanged("Run");
                });
            }
        }
        catch (Exception) { }
        return true;
    }
    #endregion
    #region 计数器
    /// <summary>
    /// 温度映射到角度
    /// </summary>
    /// <param name="temp"></param>
    /// <returns></returns>
    private static double CalTempCursorRotateAngle(double temp)
    {
        // Maps temperature linearly onto -140 to +140 degrees: 0 °C gives -140, 50 °C gives 0, and
        // 75 °C gives 0.75 × 280 − 140 = 70. Values are not clamped, so 110 °C gives 168.
        return (temp - 0) / 100.0 * 2 * 140 - 140;
    }
    #endregion



    /// <summary>
    /// 根据当前FanSpeedMode更新按钮状态
    /// </summary>
    private void CheckAndUpdateFanSpeedModeBtn()
    {
        // Syncs the fan buttons and Input with the mode the device reports; a pending
        // skipNextBtnUpdate is consumed here and nothing else happens.
        if (skipNextBtnUpdate)
        {
            skipNextBtnUpdate = false;
            return;
        }
        // The stored fan mode follows the device: LevelFour means SMART, and every other device
        // mode means MANUAL.
        Input.FanSpeedConfig.FanSpeedMode = Output.DeviceMode != FanSpeedDeviceMode.LevelFour ? FanSpeedMode.MANUAL : FanSpeedMode.SMART;
        switch (Output.DeviceMode)
        {
            case FanSpeedDeviceMode.LevelZero:
            case FanSpeedDeviceMode.LevelOne:
            case FanSpeedDeviceMode.LevelTwo:
            case FanSpeedDeviceMode.LevelThree:
                // While FanSpeedLevel reads FixedFrequency, levels 0–3 are neither shown nor
                // copied into Input.
                if (inst.FanSpeedLevel == FanSpeedDeviceMode.FixedFrequency)
                    {//初始化的时候为该状态，防止下面刷新failed
                        return;
                    }
                    //先按照可快进可快退的方案做
                    SetFanSpeedDisplay(Output.DeviceMode);
                    // The device's level becomes the stored setting, so Input follows a level that
                    // changed on the device itself.
                    Input.SettingMode = Output.DeviceMode;
                return;
            case FanSpeedDeviceMode.LevelFour:
                // LevelFour checks the smart switch, which the setter accepts only after init.
                SmartModeChecked = true;
                return;
            case FanSpeedDeviceMode.FixedFrequency:
                break;
        }
        //智能模式下的用户与其他页状态不统一，防止后续风扇转速发送失败
        if (Input.FanSpeedConfig.FanSpeedMode == FanSpeedMode.SMART) SmartModeChecked = true;
    }

    #region 配置选择存储
    /// <summary>
    /// z状态机的状态
    /// </summary>
    private OutputCollection output;

    #endregion

    #endregion

    #region 显示备份
    /// <summary>
    /// Joins the bytes with dots and pads only the last one to two digits: {1, 2, 3} gives
    /// "1.2.03", {2, 10} gives "2.10", and an empty array gives an empty string.
    /// </summary>
    private static string FirmwareVersion2Str(byte[] mac)
    {
        string s = "";
        for (int i = 0; i < mac.Length; i++)
        {
            if (i != 0) s += ".";
            if (i == mac.Length - 1)
            {
                s += mac[i].ToString("d2");
            }
            else
            {
                s += mac[i].ToString();
            }
        }
        return s;
    }
    #endregion

    #region IInterface
    /// <summary>
    /// Navigation away from the page is always allowed.
    /// </summary>
    public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
    {
        bool usable = true;
        continuationCallback(usable);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    /// <summary>
    /// Hides the info box and stops polling: the service thread sees EnableToConnect false on its
    /// next pass and closes the factory, and a later StartService turns connecting back on.
    /// </summary>
    public static void ForceOutService()
    {
        MainWindowViewModel.GetInstance().IsShowBS1InfoBox = false;
        EnableToConnect = false;
        IsDeviceOpen = false;
    }
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        MainWindowViewModel vm = MainWindowViewModel.GetInstance();
        vm.ConnectToBS1BtnVisibility = true;
        vm.IsGoBackBtnEnabled = true;
    }
    [SuppressMessage("Usage", "VSTHRD110:观察 async 方法的结果")]
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Series flags come from the navigation parameter when one is given; RefreshDashboard
        // later sets them again from the connected device type.
        MainWindowViewModel vm = MainWindowViewModel.GetInstance();
        vm.IsShowBS1InfoBox = true;
        vm.IsMainTabIndex4 = true;
        vm.ConnectToBS1BtnVisibility = false;
        if (navigationContext.Parameters.ContainsKey("deviceInfo"))
        {
            //开启服务
            BLEDeviceTypeInfo deviceInfo = navigationContext.Parameters.GetValue<BLEDeviceTypeInfo>("deviceInfo");
            IsBS1Serial = deviceInfo.IsBS1Serial;
            IsBS2Serial = deviceInfo.IsBS2Serial;
            IsBS2ProSerial = deviceInfo.IsBS2ProSerial;
        }
    }
    #endregion

    #endregion
    #region  界面宝石绿
    /// <summary>
    /// 输出端口
    /// </summary>
    public OutputCollection Output
    {
        get => output;
        set
        {
            // The same object assigned again raises nothing; a new one re-announces the fan speed
            // commands, so bindings fetch them again, and then Output itself.
            if (object.Equals(output, value)) return;
            output = value;
            OnPropertyChanged(nameof(FanSpeedMode1Command));
            OnPropertyChanged(nameof(FanSpeedMode2Command));
            OnPropertyChanged(nameof(FanSpeedMode3Command));
            OnPropertyChanged(nameof(FanSpeedMode4Command));
            OnPropertyChanged(nameof(SpeedModePointClickCommand));
            OnPropertyChanged(nameof(ApplayDefaultFanSpeedCmd));
            RaisePropertyChanged("Output");
        }
    }


    /// <summary>
    /// 输入端口
    /// </summary>
    public static InputCollection Input => InputCollection.GetInstance(oc.ConnectBLEDeviceType);
    /// <summary>
    /// Resolves Input once and passes it to the factory by reference, so services run afterwards
    /// use the current settings; Input is looked up from oc's device type on each access.
    /// </summary>
    private static void SetConfig()
    {
        var input = Input;
        sc.Config(ref input);
    }

    #region RGB调节

    /// <summary>
    /// RGB亮度值
    /// </summary>
    public short LightScale
    {
        // Read and written straight in the stored RGB config. The setter sends nothing by itself;
        // the brightness commands request the push. The short is cast to byte without a check, so
        // values outside 0–255 wrap, for example 300 becomes 44.
        get => Input.RGBConfig.LightScale;
        set
        {
            if (LightScale == value)
                return;
            Input.RGBConfig.LightScale = (byte)value;
            RaisePropertyChanged("LightScale");
        }
    }

    /// <summary>
    /// 滑块拖拽完成命令
    /// </summary>
    public ICommand BrightnessDragCompletedCommand =>
        _BrightnessDragCompletedCommand ?? (_BrightnessDragCompletedCommand =
            new DelegateCommand(ExecuteBrightnessDragCompletedCommand));

    /// <summary>
    /// 执行滑块拖拽完成命令
    /// </summary>
    private void ExecuteBrightnessDragCompletedCommand()
{
    // 停止当前计时器并重置
    _brightnessDebounceTimer.Stop();
    // Stopping and restarting the one-shot timer and replacing the pending action means three
    // clicks 200 ms apart produce one TriggerConfig, 500 ms after the last click.
    _isBrightnessDebouncing = true;
    
    // 记录最终的调节值
    _pendingBrightnessAction = () => {
        TriggerConfig();
        _isBrightnessDebouncing = false;
    };
    
    _brightnessDebounceTimer.Start();
}

/// <summary>
/// 亮度增加命令
/// </summary>
public ICommand BrightnessIncreaseCommand
{
    get
    {
        // Increase, decrease and drag-completed all run the same handler, which only schedules the
        // debounced push; the brightness value itself is held by LightScale.
        return _brightnessIncreaseCommand ?? (_brightnessIncreaseCommand = new DelegateCommand(ExecuteBrightnessDragCompletedCommand));
    }
}

/// <summary>
/// 亮度减少命令
/// </summary>
public ICommand BrightnessDecreaseCommand
{
    get
    {
        return _brightnessDecreaseCommand ?? (_brightnessDecreaseCommand = new DelegateCommand(ExecuteBrightnessDragCompletedCommand));
    }
}

/// <summary>
/// 亮度点击命令
/// </summary>
public ICommand BrightnessClickCommand
{
    get
    {
        // Same debounce as the drag-completed handler, reached through its own method.
        return _brightnessClickCommand ?? (_brightnessClickCommand = new DelegateCommand(ExecuteBrightnessClickCommand));
    }
}

/// <summary>
/// 执行亮度点击命令
/// </summary>
private void ExecuteBrightnessClickCommand()
{
    _brightnessDebounceTimer.Stop();
    _isBrightnessDebouncing = true;
    
    _pendingBrightnessAction = () => {
        TriggerConfig();
        _isBrightnessDebouncing = false;
    };
    
    _brightnessDebounceTimer.Start();
}

/// <summary>
/// RGB亮度防抖定时器
/// </summary>
private Timer _brightnessDebounceTimer;

/// <summary>
/// 滑块拖拽完成命令的私有字段
/// </summary>
private ICommand _BrightnessDragCompletedCommand;
private ICommand _brightnessIncreaseCommand;
private ICommand _brightnessDecreaseCommand;
private ICommand _brightnessClickCommand;

/// <summary>
/// 切换RGB模式的令牌取消
/// </summary>
private CancellationTokenSource _operatingRGBModeCts;

    #endregion

    /// <summary>
    /// 是否打开自动启动
    /// </summary>
    public bool IsAutoStart
    {
        // Setting the property stores the flag, pushes Input and sends SetAutoStartService at once
        // on the calling thread.
        get => Input.IsAutoStart;
        set
        {
            if (IsAutoStart == value)
                return;
            Input.IsAutoStart = value;
            RaisePropertyChanged("IsAutoStart");
            SetConfig();
            sc["SetAutoStartService"].Run(ref oc);
        }
    }

    private void RestoreNotSmartRGBIndex()
    {
        // Restores the BS1 mode remembered before smart mode switched BS1 lighting to Auto.
        RGBModeSelectedIndex = (int)Input.LastNotSmartRGBMode;
    }

    /// <summary>
    /// 选择的RGB模式、索引
    /// </summary>
    public int RGBModeSelectedIndex
    {
        // The index is the RGBMode value cast to int. Each non-Auto choice is remembered for
        // RestoreNotSmartRGBIndex, and SetRGBModeVisibility then updates the BS1 panels, switches
        // the lights on or off and requests a push.
        get => (int)Input.RGBMode;
        set
        {
            if (RGBModeSelectedIndex == value)
                return;
            if ((int)Input.RGBMode == value)
                return;
            Input.RGBMode = (RGBMode)value;
            if (Input.RGBMode != RGBMode.Auto) Input.LastNotSmartRGBMode = Input.RGBMode;
            SetRGBModeVisibility();

            RaisePropertyChanged("RGBModeSelectedIndex");
        }
    }
    /// <summary>
    /// 选择的RGB模式、索引
    /// </summary>
    public int RGBBS2ModeSelectedIndex
    {
        get => (int)Input.BS2RGBMode;
        set
        {
            if (RGBBS2ModeSelectedIndex == value)
                return;
            // A new selection replaces the RGB mode cancellation source, cancelling any wait tied
            // to the previous one.
            _operatingRGBModeCts?.Cancel();
            _operatingRGBModeCts?.Dispose();
            _operatingRGBModeCts = new CancellationTokenSource();
            Input.BS2RGBMode = (BS2RGBMode)value;
            // Non-Auto modes are remembered as the last normal BS2 mode.
            if (Input.BS2RGBMode != BS2RGBMode.Auto) Input.LastBS2NotSmartRGBMode = Input.BS2RGBMode;
            //先让行为等待UI效果，也让行为信息发报在实际刷新后发出
            UpdateColorList(SmartModeChecked);
            // Colors are loaded for the new mode before SetRGBConfigBS2 writes SelectedColors
            // back, so the new mode keeps its own stored list instead of receiving the previous
            // mode's colors.
            SetRGBConfigBS2(SmartModeChecked);
            SetRGBModeVisibilityBS2();

            RaisePropertyChanged("RGBBS2ModeSelectedIndex");
        }
    }
    /// <summary>
    /// 选择的智能RGB模式、索引
    /// </summary>
    public int RGBBS2SmartModeSelectedIndex
    {
        get => (int)Input.BS2SmartRGBMode;
        set
        {
            if (RGBBS2SmartModeSelectedIndex == value)
                return;
            _operatingRGBModeCts?.Cancel();
            _operatingRGBModeCts?.Dispose();
            _operatingRGBModeCts = new CancellationTokenSource();
            // Same flow for the smart-mode choice, except that the panels are refreshed before the
            // colors are reloaded.
            Input.BS2SmartRGBMode = (BS2RGBMode)value;
            SetRGBModeVisibilityBS2(SmartModeChecked);

            RaisePropertyChanged("RGBBS2SmartModeSelectedIndex");

            UpdateColorList(SmartModeChecked);
            // Colors are reloaded before SetRGBConfigBS2 writes them back, so the new smart mode
            // keeps its own stored list.
            SetRGBConfigBS2(SmartModeChecked);
        }
    }

    /// <summary>
    /// 设置UI层显示
    /// </summary>
    private void SetRGBModeVisibilityOnly()
    {
        // BS1 only. Static shows colors and brightness without speed or the add button, Spray,
        // Flowing and Breath show everything, and any other mode hides the panels. The normal
        // combo box items collapse while the BS1 mode is Auto.
        if (IsBS2Serial || IsBS2ProSerial)
        {
            return;
        }
        switch (Input.RGBMode)
    {
        case RGBMode.Static:
            RGBColorStackVisibility = Visibility.Visible;
            RGBLightScaleStackVisibility = Visibility.Visible;
            RGBSpeedStackVisibility = Visibility.Hidden;
            AddColorButtonVisibility = Visibility.Collapsed;
            break;
        case RGBMode.Spray:
        case RGBMode.Flowing:
        case RGBMode.Breath:
            RGBColorStackVisibility = Visibility.Visible;
            RGBLightScaleStackVisibility = Visibility.Visible;
            RGBSpeedStackVisibility = Visibility.Visible;
            AddColorButtonVisibility = Visibility.Visible;
            break;
        default:
            RGBColorStackVisibility = Visibility.Hidden;
            RGBLightScaleStackVisibility = Visibility.Hidden;
            RGBSpeedStackVisibility = Visibility.Hidden;
            AddColorButtonVisibility = Visibility.Collapsed;
            break;
    }

    NormalRGBComboBoxItemVisibility = Input.RGBMode == RGBMode.Auto ? Visibility.Collapsed : Visibility.Visible;
}

/// <summary>
/// BS2 UI层显示设置（单排+双排上限6）
/// </summary>
private void SetRGBModeVisibilityOnlyBS2(bool isSmart = false)
{
    //提前根据模式校准每个UI
    IsShowDeleteColorButton = Visibility.Visible;
    // Uses the smart or normal BS2 mode. AccumulateColor and Smart show colors and brightness
    // without speed; they offer the add button only when the color list is empty or null and hide
    // delete. ColorReverse and Breath show everything, and BreathStreamer collapses the color row.
    // Off, Auto and any other value collapse all panels.
    BS2RGBMode tmp = isSmart ? Input.BS2SmartRGBMode : Input.BS2RGBMode;
    switch (tmp)
    {
        case BS2RGBMode.AccumulateColor:
        case BS2RGBMode.Smart:
            RGBColorStackVisibility = Visibility.Visible;
            RGBLightScaleStackVisibility = Visibility.Visible;
            RGBSpeedStackVisibility = Visibility.Hidden;

            // 修改添加颜色按钮显示逻辑
            if (SelectedColors != null && SelectedColors.Count == 0)
            {
                AddColorButtonVisibility = Visibility.Visible;
            }
            else if (SelectedColors == null)
            {
                AddColorButtonVisibility = Visibility.Visible;
            }
            else
            {
                AddColorButtonVisibility = Visibility.Collapsed;
            }

            // 隐藏删除颜色按钮
            IsShowDeleteColorButton = Visibility.Hidden;
            break;
        case BS2RGBMode.ColorReverse:
        case BS2RGBMode.Breath:
            RGBColorStackVisibility = Visibility.Visible;
            RGBLightScaleStackVisibility = Visibility.Visible;
            RGBSpeedStackVisibility = Visibility.Visible;
            AddColorButtonVisibility = Visibility.Visible;
            break;
        case BS2RGBMode.BreathStreamer:
            RGBColorStackVisibility = Visibility.Collapsed;
            RGBLightScaleStackVisibility = Visibility.Visible;
            RGBSpeedStackVisibility = Visibility.Visible;
            AddColorButtonVisibility = Visibility.Collapsed;
            break;
        case BS2RGBMode.Off:
        case BS2RGBMode.Auto:
        default:
            RGBColorStackVisibility = Visibility.Collapsed;
            RGBLightScaleStackVisibility = Visibility.Collapsed;
            RGBSpeedStackVisibility = Visibility.Collapsed;
            AddColorButtonVisibility = Visibility.Collapsed;
            break;
    }
    // The combo box items follow the BS1 mode value, not the BS2 mode chosen above.
    NormalRGBComboBoxItemVisibility = Input.RGBMode == RGBMode.Auto ? Visibility.Collapsed : Visibility.Visible;
}

/// <summary>
/// 设置UI显示并且配置对应的颜色到input中
/// </summary>
private void SetRGBModeVisibility()
{
    if (IsBS1Serial)//bs1
    {
        SetRGBModeVisibilityOnly();
        // On or off is sent from a new thread so the UI thread does not wait on device I/O;
        // Input.RGBMode is read when that thread runs.
        new Thread(_ =>
        {
            if (Input.RGBMode == RGBMode.Off) sc["RGBSetOffService"].Run(ref oc);
            else sc["RGBSetOnService"].Run(ref oc);
        }).Start();
        TriggerConfig();
    }
}

/// <summary>
/// BS2 UI层显示设置（单排+双排上限6）
/// </summary>
private void SetRGBModeVisibilityBS2(bool isSmart = false)
{

    if (IsBS1Serial)//bs1
    {
        //无需判断
    }
    else//bs2
    {
        SetRGBModeVisibilityOnlyBS2(isSmart);
        // Captured before the thread starts, so the thread sends on or off for the mode chosen at
        // call time even if the selection changes meanwhile.
        BS2RGBMode currentRGBMode = isSmart ? Input.BS2SmartRGBMode : Input.BS2RGBMode; // 锁定当前模式
        new Thread(_ =>
        {
            if (currentRGBMode == BS2RGBMode.Off)
                sc["RGBSetOffService"].Run(ref oc);
            else
                sc["RGBSetOnService"].Run(ref oc);
        }).Start();
        TriggerConfig();
    }
}
    /// <summary>
    /// 显示速度
    /// </summary>
    public RGBSpeedMode SpeedMode
    {
        get
        {
            return Input.RGBSpeedMode;
        }
        set
        {
            if (SpeedMode == value)
                return;
            // Stores the speed, requests a push and at once writes the BS2 config for the smart or
            // normal mode; SetRGBConfigBS2 runs whichever series is connected.
            Input.RGBSpeedMode = value;
            RaisePropertyChanged("SpeedMode");
            TriggerConfig();
            SetRGBConfigBS2(SmartModeChecked);
            OnPropertyChanged(nameof(SpeedModePointClickCommand));
        }
    }

    /// <summary>
    /// 添加颜色按钮的可见性
    /// </summary>
    public Visibility AddColorButtonVisibility
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(AddColorButtonVisibility));
        }
    }

    /// <summary>
    /// RGB颜色堆栈可见性
    /// </summary>
    public Visibility RGBColorStackVisibility
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(RGBColorStackVisibility));
        }
    }

    /// <summary>
    /// RGB亮度堆栈可见性
    /// </summary>
    public Visibility RGBLightScaleStackVisibility
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(RGBLightScaleStackVisibility));
        }
    }

    /// <summary>
    /// RGB速度堆栈可见性
    /// </summary>
    public Visibility RGBSpeedStackVisibility
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(RGBSpeedStackVisibility));
        }
    }

    /// <summary>
    /// 超频RGB组合框可见性
    /// </summary>
    public Visibility OverclockingRGBComboBox
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(OverclockingRGBComboBox));
        }
    }

    /// <summary>
    /// 其他RGB组合框可见性
    /// </summary>
    public Visibility OtherRGBComboBox
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(OtherRGBComboBox));
        }
    } = Visibility.Visible;

    /// <summary>
    /// 正常RGB组合框项目可见性
    /// </summary>
    public Visibility NormalRGBComboBoxItemVisibility
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(NormalRGBComboBoxItemVisibility));
        }
    }


    /// <summary>
    /// CPU温度字符串
    /// </summary>
    public string CPUTempStr
    {
        get;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(CPUTempStr));
        }
    }

    /// <summary>
    /// 转速计数字符串
    /// </summary>
    public string RotationCntStr
    {
        get;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(RotationCntStr));
        }
    }

    /// <summary>
    /// CPU光标旋转角度
    /// </summary>
    public double CPUCursorRotationAngle
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(CPUCursorRotationAngle));
        }
    }

    /// <summary>
    /// 是否允许超频
    /// </summary>
    public bool AllowOverclocking
    {
        get => allowOverclocking;
        set
        {
            // Only a real change updates the text, its color (green when overclocking is allowed,
            // red otherwise) and the button; the maximum speed strings below are recomputed on
            // every set.
            if (value != allowOverclocking)
            {
                allowOverclocking = value;
                OnPropertyChanged(nameof(AllowOverclocking));
                if (value)
                {
                    OverclockingInstruction = StrResources.radiator_overclock_usable;
                    System.Windows.Media.Color c = new System.Windows.Media.Color { R = 0, G = 255, B = 0, A = 255 };
                    OverclockingBtnEnable = true;
                    OverclockingInstructionColor = new SolidColorBrush(c);
                }
                else
                {
                    OverclockingInstruction = StrResources.radiator_overclock_unusable;
                    System.Windows.Media.Color c = new System.Windows.Media.Color { R = 255, G = 0, B = 0, A = 255 };
                    OverclockingBtnEnable = false;
                    OverclockingInstructionColor = new SolidColorBrush(c);
                }
            }

            // BS2Pro shows 3300 rpm for SUPERCHARGE, 4000 for SUPERCHARGE_MAX and 2700 otherwise;
            // plain BS2 shows 3000 in both fast-charge modes and 2700 otherwise.
            MaxFanSpeedBS2Pro = oc.FastChargeMode switch
            {
                FastChargeMode.SUPERCHARGE => "3300rpm",
                FastChargeMode.SUPERCHARGE_MAX => "4000rpm",
                _ => "2700rpm",
            };
            MaxFanSpeedBS2 = oc.FastChargeMode switch
            {
                FastChargeMode.SUPERCHARGE => "3000rpm",
                FastChargeMode.SUPERCHARGE_MAX => "3000rpm",
                _ => "2700rpm",
            };
        }
    }
    private bool allowOverclocking;

    /// <summary>
    /// 最大风扇速度BS2 Pro
    /// </summary>
    public string MaxFanSpeedBS2Pro
    {
        get
        {
            return _maxFanSpeedBS2Pro;
        }
        set
        {
            if (string.Equals(_maxFanSpeedBS2Pro, value, StringComparison.Ordinal)) return;

            _maxFanSpeedBS2Pro = value;
            RaisePropertyChanged("MaxFanSpeedBS2Pro");
        }
    }
    private string _maxFanSpeedBS2Pro;

    /// <summary>
    /// 最大风扇速度BS2
    /// </summary>
    public string MaxFanSpeedBS2
    {
        get
        {
            return _maxFanSpeedBS2;
        }
        set
        {
            if (string.Equals(_maxFanSpeedBS2, value, StringComparison.Ordinal)) return;

            _maxFanSpeedBS2 = value;
            RaisePropertyChanged("MaxFanSpeedBS2");
        }
    }
    private string _maxFanSpeedBS2;

    /// <summary>
    /// 超频说明文字
    /// </summary>
    public string OverclockingInstruction
    {
        get;
        private set
        {
            if (string.Equals(field, value, StringComparison.Ordinal)) return;
            field = value;
            OnPropertyChanged(nameof(OverclockingInstruction));
        }
    } = StrResources.radiator_overclock_unusable;

    /// <summary>
    /// 超频说明文字颜色
    /// </summary>
    public SolidColorBrush OverclockingInstructionColor
    {
        get;
        private set
        {
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(OverclockingInstructionColor));
        }
    } = new SolidColorBrush(new System.Windows.Media.Color { R = 255, G = 0, B = 0, A = 255 });

    /// <summary>
    /// 温度文本颜色
    /// </summary>
    public SolidColorBrush TempTextColor
    {
        get;
        set
        {
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(TempTextColor));
        }
    }
    /// <summary>
    /// 超频按钮是否可用
    /// </summary>
    public bool OverclockingBtnEnable
    {
        get;
        private set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(OverclockingBtnEnable));
        }
    } = false;

    /// <summary>
    /// 是否需要显示为已连接状态
    /// </summary>
    public bool Connected
    {
        // LoopTask, DisconnectReturn and HandleSystemResume always set Connected and Disconnected
        // together, as opposites.
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Connected));
        }
    } = false;

    /// <summary>
    /// 是否需要显示为未连接状态
    /// </summary>
    public bool Disconnected
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Disconnected));
        }
    } = false;

    /// <summary>
    /// 设置超频可见性
    /// </summary>
    private void SetOverclockingVisibility()
    {
        // In BS1's LevelThree state the overclocking combo box replaces the normal one and every
        // RGB panel is hidden.
        OtherRGBComboBox = Visibility.Collapsed;
        OverclockingRGBComboBox = Visibility.Visible;
        RGBColorStackVisibility = Visibility.Hidden;
        RGBLightScaleStackVisibility = Visibility.Hidden;
        RGBSpeedStackVisibility = Visibility.Hidden;
        AddColorButtonVisibility = Visibility.Collapsed;
    }

    /// <summary>
    /// 设置非超频可见性
    /// </summary>
    private void SetNotOverclockingVisibility()
    {
        // Swaps the combo boxes back and lets SetRGBModeVisibilityOnly restore the panels for the
        // BS1 mode; that method does nothing for BS2-series devices.
        OtherRGBComboBox = Visibility.Visible;
        OverclockingRGBComboBox = Visibility.Collapsed;
        SetRGBModeVisibilityOnly();
    }

    /// <summary>
    /// Lazily created commands; Mode1 to Mode4 map in order to the device levels LevelZero to
    /// LevelThree.
    /// </summary>
    private DelegateCommand _Mode1Click;
    private DelegateCommand _Mode2Click;
    private DelegateCommand _Mode3Click;
    private DelegateCommand _Mode4Click;
    private DelegateCommand _fixFreqClick;
    private DelegateCommand _smartModeClick;

    /// <summary>
    /// 模式1点击命令
    /// </summary>
    public DelegateCommand Mode1Click =>
        _Mode1Click ?? (_Mode1Click = new DelegateCommand(ExecuteMode1Click));

    /// <summary>
    /// 执行模式1点击
    /// </summary>
    private void ExecuteMode1Click()
    {
        // Mode 1 is LevelZero; the other mode buttons follow in order up to Mode 4 as LevelThree.
        UpdateManualModeValue(FanSpeedDeviceMode.LevelZero);
    }

    /// <summary>
    /// 模式2点击命令
    /// </summary>
    public DelegateCommand Mode2Click =>
        _Mode2Click ?? (_Mode2Click = new DelegateCommand(ExecuteMode2Click));

    /// <summary>
    /// 执行模式2点击
    /// </summary>
    private void ExecuteMode2Click()
    {
        UpdateManualModeValue(FanSpeedDeviceMode.LevelOne);
    }

    /// <summary>
    /// 模式3点击命令
    /// </summary>
    public DelegateCommand Mode3Click =>
        _Mode3Click ?? (_Mode3Click = new DelegateCommand(ExecuteMode3Click));

    /// <summary>
    /// 执行模式3点击
    /// </summary>
    private void ExecuteMode3Click()
    {
        UpdateManualModeValue(FanSpeedDeviceMode.LevelTwo);
    }

    /// <summary>
    /// 固定频率点击命令
    /// </summary>
    public DelegateCommand FixFreqClick =>
        _fixFreqClick ?? (_fixFreqClick = new DelegateCommand(ExecuteFixFreqClick));

    /// <summary>
    /// 智能模式点击命令
    /// </summary>
    public DelegateCommand SmartModeClick =>
        _smartModeClick ?? (_smartModeClick = new DelegateCommand(ExecuteSmartModeClick));

    /// <summary>
    /// 模式4点击命令
    /// </summary>
    public DelegateCommand Mode4Click =>
        _Mode4Click ?? (_Mode4Click = new DelegateCommand(ExecuteMode4Click));

    /// <summary>
    /// 执行固定频率点击
    /// </summary>
    private void ExecuteFixFreqClick()
    {
        // Unchecking the switch first runs its whole smart-off path when init is done and smart
        // was on; only then is the setting mode set to FixedFrequency.
        SmartModeChecked = false;
        Input.SettingMode = FanSpeedDeviceMode.FixedFrequency;
        // IsOperatingFanSpeedMode blocks the LoopTask smart sync for 2000 ms, and a newer click
        // cancels the older delay so only the latest click clears it. The continuation is
        // scheduled on the caller's synchronization context, so this must run on the UI thread.
        IsOperatingFanSpeedMode = true;
        _operatingSmartModeCts?.Cancel();
        _operatingSmartModeCts?.Dispose();
        _operatingSmartModeCts = new CancellationTokenSource();
        Task.Delay(2000, _operatingSmartModeCts.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                IsOperatingFanSpeedMode = false;
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// 执行智能模式点击
    /// </summary>
    private void ExecuteSmartModeClick()
    {
        // Only opens the same 2000 ms window; the smart switch itself changes through
        // SmartModeChecked, not here.
        IsOperatingFanSpeedMode = true;
        _operatingSmartModeCts?.Cancel();
        _operatingSmartModeCts?.Dispose();
        _operatingSmartModeCts = new CancellationTokenSource();
        Task.Delay(2000, _operatingSmartModeCts.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                IsOperatingFanSpeedMode = false;
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// 执行模式4点击
    /// </summary>
    private void ExecuteMode4Click()
    {
        UpdateManualModeValue(FanSpeedDeviceMode.LevelThree);
    }
    /// <summary>
    /// 更新用户设置的模式选项
    /// </summary>
    /// <param name="target"></param>
    private void UpdateManualModeValue(FanSpeedDeviceMode target)
    {
        // Stores a manual level, pushes Input, sends the manual mode service on a new thread and
        // saves the settings. skipNextBtnUpdate keeps the next CheckAndUpdateFanSpeedModeBtn from
        // rewriting the buttons from Output.DeviceMode.
        Input.FanSpeedConfig.FanSpeedMode = FanSpeedMode.MANUAL;
        Input.SettingMode = target;
        SetConfig();
        new Thread(_ => sc["SetFanSpeedMenualModeService"].Run(ref oc)).Start();
        skipNextBtnUpdate = true;
        WriteableCache<InputCollection>.WriteConfig();
        // 界面设置
        SetFanSpeedDisplay(target);

    }

    /// <summary>
    /// 设置风扇显示
    /// </summary>
    /// <param name="target"></param>
    private void SetFanSpeedDisplay(FanSpeedDeviceMode target, bool sendRGB = true)
    {
        // BS2-series devices only check the matching level button and the fixed-frequency button
        // and leave the others as they are; BS1 clears every button and the smart switch first,
        // then checks one.
        if (IsBS2Serial || IsBS2ProSerial)
        {
            if (target == FanSpeedDeviceMode.LevelZero)
                Mode1Checked = true;
            if (target == FanSpeedDeviceMode.LevelOne)
                Mode2Checked = true;
            if (target == FanSpeedDeviceMode.LevelTwo)
                Mode3Checked = true;
            if (target == FanSpeedDeviceMode.LevelThree)
                Mode4Checked = true;
            if (target == FanSpeedDeviceMode.LevelZero || target == FanSpeedDeviceMode.LevelOne || target == FanSpeedDeviceMode.LevelTwo || target == FanSpeedDeviceMode.LevelThree)
                FixFreqChecked = true;
        }
        else
        {
            Mode1Checked = false;
            Mode2Checked = false;
            Mode3Checked = false;
            Mode4Checked = false;
            // Unchecking SmartModeChecked here runs the setter's smart-off path when init is done
            // and smart was on.
            SmartModeChecked = false;

            if (target == FanSpeedDeviceMode.LevelZero)
                Mode1Checked = true;
            if (target == FanSpeedDeviceMode.LevelOne)
                Mode2Checked = true;
            if (target == FanSpeedDeviceMode.LevelTwo)
                Mode3Checked = true;
            if (target == FanSpeedDeviceMode.LevelThree)
                Mode4Checked = true;
            FixFreqChecked = true;

            // LevelThree is BS1's overclocking state: its RGB panels are hidden and, unless
            // sendRGB is false, the overclocking lighting service runs on a new thread.
            if (target == FanSpeedDeviceMode.LevelThree)
            {
                SetOverclockingVisibility();


                if (sendRGB)
                {
                    new Thread(_ => sc["SetOverclockingRGBService"].Run(ref oc)).Start();
                }
            }
            else SetNotOverclockingVisibility();
        }
    }

    /// <summary>
    /// 模式1是否选中
    /// </summary>
    public bool Mode1Checked
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Mode1Checked));
        }
    }

    /// <summary>
    /// 模式2是否选中
    /// </summary>
    public bool Mode2Checked
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Mode2Checked));
        }
    }

    /// <summary>
    /// 模式3是否选中
    /// </summary>
    public bool Mode3Checked
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Mode3Checked));
        }
    }

    /// <summary>
    /// 模式4是否选中
    /// </summary>
    public bool Mode4Checked
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(Mode4Checked));
        }
    }

    /// <summary>
    /// 固定频率是否选中
    /// </summary>
    public bool FixFreqChecked
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(FixFreqChecked));
        }
    }

    /// <summary>
    /// 智能模式是否选中
    /// </summary>
    public bool SmartModeChecked
    {
        get => smartModeChecked;
        set
        {
            if (smartModeChecked == value)
                return;
            // Until init is done every change is dropped: the field keeps its old value and no
            // change is raised.
            if (!_isInited)
            {
                //初始化的时候除非成功初始化否则忽略智能按钮状态
                return;
            }
            //打开智能模式
            if (value != smartModeChecked && value == true)
            {
                // Turning smart on stores SMART, sets LevelFour on Input and oc, saves and pushes,
                // and switches BS1 lighting to Auto. It then sends the fan speed service on a new
                // thread, unchecks every manual button, and loads the smart BS2 colors and panels.
                // smartModeChecked is still false during these calls, so the color and panel
                // helpers are given isSmart explicitly.
                Input.FanSpeedType = FanSpeedType.SMART;
                Input.FanSpeedConfig.FanSpeedMode = FanSpeedMode.SMART;
                Input.SettingMode = FanSpeedDeviceMode.LevelFour;
                oc.DeviceMode = FanSpeedDeviceMode.LevelFour;
                WriteableCache<InputCollection>.WriteConfig();
                SetConfig();
                skipNextBtnUpdate = true;
                SetNotOverclockingVisibility();
                // 发送智能功能同步开关
                RGBModeSelectedIndex = (int)RGBMode.Auto;
                try { new Thread(_ => sc["UpdateFanSpeedService"].Run(ref oc)).Start(); }
                catch (Exception) { }
                Mode1Checked = false;
                Mode2Checked = false;
                Mode3Checked = false;
                Mode4Checked = false;
                FixFreqChecked = false;
                UpdateColorList(isSmart: true);
                TriggerConfig();
                SetRGBModeVisibilityBS2(isSmart: true);
            }
            //关闭智能模式
            if (value != smartModeChecked && value == false)
            {
                // Turning smart off stores FIXED and MANUAL, pushes, sets oc to FixedFrequency and
                // sends the fan service. It then restores the last non-smart BS1 lighting mode and
                // loads the normal BS2 colors and panels.
                Input.FanSpeedType = FanSpeedType.FIXED;
                Input.FanSpeedConfig.FanSpeedMode = FanSpeedMode.MANUAL;
                SetConfig();
                oc.DeviceMode = FanSpeedDeviceMode.FixedFrequency;

                try { new Thread(_ => sc["UpdateFanSpeedService"].Run(ref oc)).Start(); }
                catch (Exception) { }
                skipNextBtnUpdate = true;
                RestoreNotSmartRGBIndex();
                UpdateColorList(isSmart: false);
                TriggerConfig();
                SetRGBModeVisibilityBS2();
            }
            // The field changes only after both branches, and the command and switch notifications
            // follow it.
            smartModeChecked = value;
            OnPropertyChanged(nameof(SpeedModePointClickCommand));
            OnPropertyChanged(nameof(AddColorCommand));
            OnPropertyChanged(nameof(SmartModeChecked));
        }
    }
    private bool smartModeChecked;
    /// <summary>
    /// 恢复出厂配置
    /// </summary>
    public static void ResetFactorySetting()
    {
        // Stored settings are reset first, so InitializeFanSpeedMode rebuilds the preset levels
        // and labels from the defaults; the device is reset only when connected.
        Input.Reset();
        inst?.InitializeFanSpeedMode();
        if (oc.IsDeviceConnected)
        {
            sc["ResetDeviceService"].Run(ref oc);
        }
    }

    /// <summary>
    /// 设置默认显示
    /// </summary>
    private void SetDefaultDisplay()
    {
        ClearDashBoard();
    }

    /// <summary>
    /// 刷新仪表盘: the CPU temperature and the averaged fan speed of the last loop pass; the
    /// temperature chart is (re)built once the cooler type is known.
    /// </summary>
    private void RefreshDashboard()
    {
        // The connected device decides the series; the page may have been opened for another one.
        if (oc.ConnectBLEDeviceType != TestBLEDeviceType.None)
        {
            var info = BLEDeviceTypeInfo.Create(oc.ConnectBLEDeviceType);
            IsBS1Serial = info.IsBS1Serial;
            IsBS2Serial = info.IsBS2Serial;
            IsBS2ProSerial = info.IsBS2ProSerial;
        }
        // The curve is set up only after LoopTask has filled CurrentCoolerType, and
        // InitializeTemperaturePoints returns early once IsInitTempature is set.
        if (!string.IsNullOrEmpty(CurrentCoolerType)) InitializeTemperaturePoints();
        Temperature = oc.CPUTemperature;
        // F0 rounds to whole degrees, so 45.6 is shown as "46°C".
        CPUTempStr = $"{Temperature:F0}°C";
        RotationCntStr = fanSpeedAvg.Avg() + "rpm";
        CPUCursorRotationAngle = CalTempCursorRotateAngle(Temperature);
    }

    /// <summary>
    /// 清空仪表盘
    /// </summary>
    private void ClearDashBoard()
    {
        CPUTempStr = "  --";
        RotationCntStr = "0rpm";
        // -140 is the needle angle CalTempCursorRotateAngle gives for 0 °C.
        CPUCursorRotationAngle = -140;
    }

    /// <summary>
    /// 退出所有协程
    /// </summary>
    public static bool Close { get; set; }
    #region 可绑定数据

    /// <summary>
    /// 开启自动启动的可见性
    /// </summary>
    public Visibility IsShowAutoStartBox
    {
        get;
        set
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(nameof(IsShowAutoStartBox));
        }
    }

    /// <summary>
    /// The series flags tell the lighting, fan and panel code which device family is active;
    /// changing one re-announces the commands whose handlers depend on it.
    /// </summary>
    public bool IsBS1Serial
    {
        get => _isBS1Serial;
        set
        {
            if (_isBS1Serial == value) return;
            _isBS1Serial = value;
            OnPropertyChanged(nameof(SpeedModePointClickCommand));

            RaisePropertyChanged("IsBS1Serial");
        }
    }
    /// <summary>
    /// 是否BS2Pro系列
    /// </summary>
    public bool IsBS2ProSerial
    {
        get => _isBS2ProSerial;
        set
        {
            if (_isBS2ProSerial == value) return;
            _isBS2ProSerial = value;
            OnPropertyChanged(nameof(Mode1Click));
            OnPropertyChanged(nameof(Mode2Click));
            OnPropertyChanged(nameof(Mode3Click));
            OnPropertyChanged(nameof(Mode4Click));
            OnPropertyChanged(nameof(SpeedModePointClickCommand));

            RaisePropertyChanged("IsBS2ProSerial");
        }
    }

    /// <summary>
    /// 是否BS2系列
    /// </summary>
    public bool IsBS2Serial
    {
        get => _isBS2Serial;
        set
        {
            if (_isBS2Serial == value) return;
            _isBS2Serial = value;
            OnPropertyChanged(nameof(Mode1Click));
            OnPropertyChanged(nameof(Mode2Click));
            OnPropertyChanged(nameof(Mode3Click));
            OnPropertyChanged(nameof(Mode4Click));
            OnPropertyChanged(nameof(SpeedModePointClickCommand));

            RaisePropertyChanged("IsBS2Serial");
        }
    }

    private bool _isBS1Serial;
    private bool _isBS2ProSerial;
    private bool _isBS2Serial;

    /// <summary>
    /// 是否正在操作
    /// </summary>
    private bool IsOperating;
    /// <summary>
    /// Raised during fan mode clicks and the cached mode load; while it is true LoopTask skips its
    /// LevelFour sync.
    /// </summary>
    bool IsOperatingFanSpeedMode;
    /// <summary>
    /// 低档速度 - 0静音 1标准 2性能 3狂暴
    /// </summary>
    private int _FanSpeedLowMode;

    /// <summary>
    /// 静音模式档位
    /// </summary>
    private int _FanSpeedSilentMode;

    /// <summary>
    /// 标准模式档位
    /// </summary>
    private int _FanSpeedStandardMode;

    /// <summary>
    /// 性能模式档位
    /// </summary>
    private int _FanSpeedPerformanceMode;

    /// <summary>
    /// 狂暴模式档位
    /// </summary>
    private int _FanSpeedTurboMode;

    /// <summary>
    /// 风扇速度等级：Auto static fan_speed mode0
    /// </summary>
    private FanSpeedDeviceMode _FanSpeedLevel;

    /// <summary>
    /// 当前风扇低档m模式显示 - 安静/标准/性能/狂暴
    /// </summary>
    private string _CurrentFanSpeedLowMode;

    /// <summary>
    /// 静音模式显示文本
    /// </summary>
    private string _silentFanSpeedLowModeStr;

    /// <summary>
    /// 标准模式显示文本
    /// </summary>
    private string _standardFanSpeedLowModeStr;

    /// <summary>
    /// 性能模式显示文本
    /// </summary>
    private string _performanceFanSpeedLowModeStr;

    /// <summary>
    /// 狂暴模式显示文本
    /// </summary>
    private string _turboFanSpeedLowModeStr;

    /// <summary>
    /// 静香模式 档位 - 如 1 -> 第一档
    /// </summary>
    private int _silentFanSpeedLowMode;

    /// <summary>
    /// 标准模式档位
    /// </summary>
    private int _standardFanSpeedLowMode;

    /// <summary>
    /// 性能模式档位
    /// </summary>
    private int _performanceFanSpeedLowMode;

    /// <summary>
    /// 狂暴模式档位
    /// </summary>
    private int _turboFanSpeedLowMode;

    /// <summary>
    /// 风扇模式提示文本
    /// </summary>
    private string _FanSpeedModeApplyText;

    /// <summary>
    /// 风扇速度防抖定时器
    /// </summary>
    private Timer _fanSpeedDebounceTimer;

    /// <summary>
    /// 上一次操作的点索引
    /// </summary>
    private int _lastPointIndex;

    /// <summary>
    /// 上一次操作的选择器索引
    /// </summary>
    private int _lastSelectorIndex;

    private ICommand _FanSpeedMode1Command;
    private ICommand _FanSpeedMode2Command;
    private ICommand _FanSpeedMode3Command;
    private ICommand _FanSpeedMode4Command;

    /// <summary>
    /// 低档速度
    /// </summary>
    public int FanSpeedLowMode
    {
        get => _FanSpeedLowMode;
        set
        {
            if (_FanSpeedLowMode == value) return;
            _FanSpeedLowMode = value;
            // Re-announces the drag-completed command, whose handler maps this value through
            // FanSpeedHelper.GetFanSpeedMode.
            OnPropertyChanged(nameof(DragSpeedModePointCompletedCommand));
            RaisePropertyChanged("FanSpeedLowMode");
        }
    }

    /// <summary>
    /// 静音模式档位
    /// </summary>
    public int FanSpeedSilentMode
    {
        get => _FanSpeedSilentMode;
        set
        {
            if (_FanSpeedSilentMode == value) return;
            _FanSpeedSilentMode = value;
            RaisePropertyChanged("FanSpeedSilentMode");
            UpdateFanModeSettings("Silent", value);
        }
    }

    /// <summary>
    /// 标准模式档位
    /// </summary>
    public int FanSpeedStandardMode
    {
        get => _FanSpeedStandardMode;
        set
        {
            if (_FanSpeedStandardMode == value) return;
            _FanSpeedStandardMode = value;
            RaisePropertyChanged("FanSpeedStandardMode");
            UpdateFanModeSettings("Standard", value);
        }
    }

    /// <summary>
    /// 性能模式档位
    /// </summary>
    public int FanSpeedPerformanceMode
    {
        get => _FanSpeedPerformanceMode;
        set
        {
            if (_FanSpeedPerformanceMode == value) return;
            _FanSpeedPerformanceMode = value;
            RaisePropertyChanged("FanSpeedPerformanceMode");
            UpdateFanModeSettings("Performance", value);
        }
    }

    /// <summary>
    /// 狂暴模式档位
    /// </summary>
    public int FanSpeedTurboMode
    {
        get => _FanSpeedTurboMode;
        set
        {
            if (_FanSpeedTurboMode == value) return;
            _FanSpeedTurboMode = value;
            RaisePropertyChanged("FanSpeedTurboMode");
            UpdateFanModeSettings("Turbo", value);
        }
    }

    /// <summary>
    /// 更新风扇模式设置
    /// </summary>
    private void UpdateFanModeSettings(string mode, int value)
    {
        // Flushes any pending configuration through ConfigAndRun, which sends nothing unless
        // triggerConfig is set.
        ConfigAndRun();
    }

    /// <summary>
    /// 风扇速度等级
    /// </summary>
    public FanSpeedDeviceMode FanSpeedLevel
    {
        get => _FanSpeedLevel;
        set
        {
            if (_FanSpeedLevel == value) return;
            _FanSpeedLevel = value;
            RaisePropertyChanged("FanSpeedLevel");
            // Each level picks two theme colors and an icon; any other value falls back to the
            // default colors and the silent icon.
            FanSpeedModeBackground = value switch
            {
                FanSpeedDeviceMode.LevelZero => "#60daab",
                FanSpeedDeviceMode.LevelOne => "#3eb1ee ",
                FanSpeedDeviceMode.LevelTwo => "#8d8bf4",
                FanSpeedDeviceMode.LevelThree => "#f4c963",
                FanSpeedDeviceMode.LevelFour => "#da7b71",
                _ => "#86EEB5",
            };
            FanSpeedModeBackground2 = value switch
            {
                FanSpeedDeviceMode.LevelZero => "#00A894",
                FanSpeedDeviceMode.LevelOne => "#325CE3",
                FanSpeedDeviceMode.LevelTwo => "#452ADF",
                FanSpeedDeviceMode.LevelThree => "#D83B06",
                FanSpeedDeviceMode.LevelFour => "#a8003d",
                _ => "#00A894",
            };
            FanSpeedModeImageIcon = value switch
            {
                FanSpeedDeviceMode.LevelZero => "/Assets/Resources/icon/bsconfig/silent-icon.png",
                FanSpeedDeviceMode.LevelOne => "/Assets/Resources/icon/bsconfig/standard-icon.png",
                FanSpeedDeviceMode.LevelTwo => "/Assets/Resources/icon/bsconfig/performance-icon.png",
                FanSpeedDeviceMode.LevelThree => "/Assets/Resources/icon/bsconfig/turbo-icon.png",
                FanSpeedDeviceMode.LevelFour => "/Assets/Resources/icon/bsconfig/smart-icon.png",
                _ => "/Assets/Resources/icon/bsconfig/silent-icon.png",
            };
        }
    }

    /// <summary>
    /// 当前风扇低档模式显示
    /// </summary>
    public string CurrentFanSpeedLowMode
    {
        get => _CurrentFanSpeedLowMode;
        set
        {
            if (string.Equals(_CurrentFanSpeedLowMode, value, StringComparison.Ordinal)) return;
            _CurrentFanSpeedLowMode = value;
            RaisePropertyChanged("CurrentFanSpeedLowMode");
        }
    }

    /// <summary>
    /// 静音模式显示文本
    /// </summary>
    public string SilentFanSpeedLowModeStr
    {
        get => _silentFanSpeedLowModeStr;
        set
        {
            if (string.Equals(_silentFanSpeedLowModeStr, value, StringComparison.Ordinal)) return;
            _silentFanSpeedLowModeStr = value;
            RaisePropertyChanged("SilentFanSpeedLowModeStr");
        }
    }

    /// <summary>
    /// 标准模式显示文本
    /// </summary>
    public string StandardFanSpeedLowModeStr
    {
        get => _standardFanSpeedLowModeStr;
        set
        {
            if (string.Equals(_standardFanSpeedLowModeStr, value, StringComparison.Ordinal)) return;
            _standardFanSpeedLowModeStr = value;
            RaisePropertyChanged("StandardFanSpeedLowModeStr");
        }
    }

    /// <summary>
    /// 性能模式显示文本
    /// </summary>
    public string PerformanceFanSpeedLowModeStr
    {
        get => _performanceFanSpeedLowModeStr;
        set
        {
            if (string.Equals(_performanceFanSpeedLowModeStr, value, StringComparison.Ordinal)) return;
            _performanceFanSpeedLowModeStr = value;
            RaisePropertyChanged("PerformanceFanSpeedLowModeStr");
        }
    }

    /// <summary>
    /// 狂暴模式显示文本
    /// </summary>
    public string TurboFanSpeedLowModeStr
    {
        get => _turboFanSpeedLowModeStr;
        set
        {
            if (string.Equals(_turboFanSpeedLowModeStr, value, StringComparison.Ordinal)) return;
            _turboFanSpeedLowModeStr = value;
            RaisePropertyChanged("TurboFanSpeedLowModeStr");
        }
    }

    /// <summary>
    /// 静音模式档位
    /// </summary>
    public int SilentFanSpeedLowMode
    {
        get => _silentFanSpeedLowMode;
        set
        {
            if (_silentFanSpeedLowMode == value) return;
            _silentFanSpeedLowMode = value;
            RaisePropertyChanged("SilentFanSpeedLowMode");
            // The label is rebuilt from the device type, preset index 0 and the new level; the
            // other presets use indices 1, 2 and 3 in the same way.
            SilentFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedStrByMode(output.ConnectBLEDeviceType, 0, value);
        }
    }

    /// <summary>
    /// 标准模式档位
    /// </summary>
    public int StandardFanSpeedLowMode
    {
        get => _standardFanSpeedLowMode;
        set
        {
            if (_standardFanSpeedLowMode == value) return;
            _standardFanSpeedLowMode = value;
            RaisePropertyChanged("StandardFanSpeedLowMode");
            StandardFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedStrByMode(output.ConnectBLEDeviceType, 1, value);
        }
    }

    /// <summary>
    /// 性能模式档位
    /// </summary>
    public int PerformanceFanSpeedLowMode
    {
        get => _performanceFanSpeedLowMode;
        set
        {
            if (_performanceFanSpeedLowMode == value) return;
            _performanceFanSpeedLowMode = value;
            RaisePropertyChanged("PerformanceFanSpeedLowMode");
            PerformanceFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedStrByMode(output.ConnectBLEDeviceType, 2, value);
        }
    }

    /// <summary>
    /// 狂暴模式档位
    /// </summary>
    public int TurboFanSpeedLowMode
    {
        get => _turboFanSpeedLowMode;
        set
        {
            if (_turboFanSpeedLowMode == value) return;
            _turboFanSpeedLowMode = value;
            RaisePropertyChanged("TurboFanSpeedLowMode");
            TurboFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedStrByMode(output.ConnectBLEDeviceType, 3, value);
        }
    }

    /// <summary>
    /// 风扇模式提示文本
    /// </summary>
    public string FanSpeedModeApplyText
    {
        get => _FanSpeedModeApplyText;
        set
        {
            if (string.Equals(_FanSpeedModeApplyText, value, StringComparison.Ordinal)) return;
            _FanSpeedModeApplyText = value;
            RaisePropertyChanged("FanSpeedModeApplyText");
        }
    }


    private void FanSpeedDebounceTimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        // 切换到UI线程执行实际的命令
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Runs on the UI thread after 500 ms without new selector input and sends the last
            // point to the handler for its selector, 1 silent to 4 turbo; any other index does
            // nothing.
            switch (_lastSelectorIndex)
            {
                case 1:
                    HandleFanSpeedMode1Command(_lastPointIndex);
                    break;
                case 2:
                    HandleFanSpeedMode2Command(_lastPointIndex);
                    break;
                case 3:
                    HandleFanSpeedMode3Command(_lastPointIndex);
                    break;
                case 4:
                    HandleFanSpeedMode4Command(_lastPointIndex);
                    break;
            }
        });
    }

    /// <summary>
    /// 尝试执行命令（带防抖）
    /// </summary>
    public void DebounceTriStateSelectorClick(int selectorIndex, int pointIndex)
    {
        // Only the latest selector and point are kept, and restarting the one-shot timer waits for
        // input to pause; for example points 1, 2 and 3 clicked quickly send only point 3.
        _lastSelectorIndex = selectorIndex;
        _lastPointIndex = pointIndex;

        _fanSpeedDebounceTimer.Stop();
        _fanSpeedDebounceTimer.Start();
    }

    /// <summary>
    /// 静音模式指令
    /// </summary>
    public ICommand FanSpeedMode1Command =>
        _FanSpeedMode1Command ?? (_FanSpeedMode1Command = new DelegateCommand<int>(HandleFanSpeedMode1Command));
    /// <summary>
    /// 标准模式指令
    /// </summary>
    public ICommand FanSpeedMode2Command =>
        _FanSpeedMode2Command ?? (_FanSpeedMode2Command = new DelegateCommand<int>(HandleFanSpeedMode2Command));
    /// <summary>
    /// 性能模式指令
    /// </summary>
    public ICommand FanSpeedMode3Command =>
        _FanSpeedMode3Command ?? (_FanSpeedMode3Command = new DelegateCommand<int>(HandleFanSpeedMode3Command));
    /// <summary>
    /// 极速模式指令
    /// </summary>
    public ICommand FanSpeedMode4Command =>
        _FanSpeedMode4Command ?? (_FanSpeedMode4Command = new DelegateCommand<int>(HandleFanSpeedMode4Command));

    // 修改命令方法为带防抖的版本
    /// <summary>
    /// 静音档位调节
    /// </summary>
    public void FanSpeedMode1CommandWithDebounce(int pointIndex)
    {
        DebounceTriStateSelectorClick(1, pointIndex);
    }

    /// <summary>
    /// 标准档位
    /// </summary>
    public void FanSpeedMode2CommandWithDebounce(int pointIndex)
    {
        DebounceTriStateSelectorClick(2, pointIndex);
    }

    /// <summary>
    /// 性能档位
    /// </summary>
    public void FanSpeedMode3CommandWithDebounce(int pointIndex)
    {
        DebounceTriStateSelectorClick(3, pointIndex);
    }

    /// <summary>
    /// 极速档位
    /// </summary>
    public void FanSpeedMode4CommandWithDebounce(int pointIndex)
    {
        DebounceTriStateSelectorClick(4, pointIndex);
    }

    // 静音模式
    /// <summary>
    /// TriStateSelector切换低档风扇速度[静音]模式
    /// </summary>
    /// <param name="value"></param>
    public void HandleFanSpeedMode1Command(int value)
    {
        // Index 0 marks the silent preset for FanSpeedHelper, which returns the device mode and
        // target speed for the chosen point. These are stored in Input and oc, sent, and saved.
        // The bound level is the helper's low-mode value minus one.
        int anim = 0;
        (int threeModeSpeed, int speed) = FanSpeedHelper.GetFanSpeedModeByIndex(output.ConnectBLEDeviceType, anim, value);
        Input.SilentFanSpeed = speed;
        SilentFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, anim, Input.SilentFanSpeed) - 1;

        oc.DeviceMode = (FanSpeedDeviceMode)threeModeSpeed;
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.SettingMode = (FanSpeedDeviceMode)threeModeSpeed;
        Input.TargetSpeed = (ushort)speed;
        // Runs on the calling thread; through the debounce that is the UI thread, which waits
        // until the service returns.
        sc["FanSpeedModeSettingService"].Run(ref oc);
        WriteableCache<InputCollection>.WriteConfig();
    }
    // 标准模式
    /// <summary>
    /// TriStateSelector切换低档风扇速度[标准]模式
    /// </summary>
    /// <param name="value"></param>
    public void HandleFanSpeedMode2Command(int value)
    {
        // Standard preset, helper index 1; the steps otherwise match the silent handler.
        int anim = 1;
        (int threeModeSpeed, int speed) = FanSpeedHelper.GetFanSpeedModeByIndex(output.ConnectBLEDeviceType, anim, value);
        Input.StandardFanSpeed = speed;
        StandardFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, anim, Input.StandardFanSpeed) - 1;

        oc.DeviceMode = (FanSpeedDeviceMode)threeModeSpeed;
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.SettingMode = (FanSpeedDeviceMode)threeModeSpeed;
        Input.TargetSpeed = (ushort)speed;
        sc["FanSpeedModeSettingService"].Run(ref oc);
        WriteableCache<InputCollection>.WriteConfig();
    }
    // 性能模式
    /// <summary>
    /// TriStateSelector切换低档风扇速度[性能]模式
    /// </summary>
    /// <param name="value"></param>
    public void HandleFanSpeedMode3Command(int value)
    {
        // Performance preset, helper index 2; the steps otherwise match the silent handler.
        int anim = 2;
        (int threeModeSpeed, int speed) = FanSpeedHelper.GetFanSpeedModeByIndex(output.ConnectBLEDeviceType, anim, value);
        Input.PerformanceFanSpeed = speed;
        PerformanceFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, anim, Input.PerformanceFanSpeed) - 1;
        oc.DeviceMode = (FanSpeedDeviceMode)threeModeSpeed;
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.SettingMode = (FanSpeedDeviceMode)threeModeSpeed;
        Input.TargetSpeed = (ushort)speed;
        sc["FanSpeedModeSettingService"].Run(ref oc);
        WriteableCache<InputCollection>.WriteConfig();
    }
    // 狂暴模式
    /// <summary>
    /// TriStateSelector切换低档风扇速度[狂暴]模式
    /// </summary>
    /// <param name="value"></param>
    public void HandleFanSpeedMode4Command(int value)
    {
        // Turbo preset, helper index 3; the steps otherwise match the silent handler.
        int anim = 3;
        (int threeModeSpeed, int speed) = FanSpeedHelper.GetFanSpeedModeByIndex(output.ConnectBLEDeviceType, anim, value);
        Input.TurboFanSpeed = speed;
        TurboFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, anim, Input.TurboFanSpeed) - 1;

        oc.DeviceMode = (FanSpeedDeviceMode)threeModeSpeed;
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.SettingMode = (FanSpeedDeviceMode)threeModeSpeed;
        Input.TargetSpeed = (ushort)speed;
        sc["FanSpeedModeSettingService"].Run(ref oc);
        WriteableCache<InputCollection>.WriteConfig();
    }

    // 绑定属性
    /// <summary>
    /// 是否使用默认风扇档位（界面暗灰debug）
    /// </summary>
    public bool IsDefaultFanSpeed
    {
        get
        {
            return _isDefaultFanSpeed;
        }
        set
        {
            if(_isDefaultFanSpeed == value)return;
            _isDefaultFanSpeed = value;
            RaisePropertyChanged("IsDefaultFanSpeed");
            // True greys out the apply button color; false restores the initial apply color.
            if(value)
            {
                FanSpeedApplyColor = "#CBCBCB";
            }
            else
            {
                FanSpeedApplyColor = "#3E95FF";
            }
        }
    }
    bool _isDefaultFanSpeed;
    /// <summary>
    /// 应用按钮颜色
    /// </summary>
    public string FanSpeedApplyColor
    {
        get
        {
            return _FanSpeedApplyColor;
        }
        set
        {
            if (string.Equals(_FanSpeedApplyColor, value, StringComparison.Ordinal)) return;

            _FanSpeedApplyColor = value;
            RaisePropertyChanged("FanSpeedApplyColor");
        }
    }

    /// <summary>
    /// 风扇模式背景
    /// </summary>
    public string FanSpeedModeBackground
    {
        get
        {
            return _FanSpeedModeBackground;
        }
        set
        {
            if (string.Equals(_FanSpeedModeBackground, value, StringComparison.Ordinal)) return;

            _FanSpeedModeBackground = value;
            RaisePropertyChanged("FanSpeedModeBackground");
        }
    }
    /// <summary>
    /// 风扇模式背景
    /// </summary>
    public string FanSpeedModeBackground2
    {
        get
        {
            return _FanSpeedModeBackground2;
        }
        set
        {
            if (string.Equals(_FanSpeedModeBackground2, value, StringComparison.Ordinal)) return;

            _FanSpeedModeBackground2 = value;
            RaisePropertyChanged("FanSpeedModeBackground2");
        }
    }
    /// <summary>
    /// 风扇模式图标
    /// </summary>
    public string FanSpeedModeImageIcon
    {
        get
        {
            return _FanSpeedModeImageIcon;
        }
        set
        {
            if (string.Equals(_FanSpeedModeImageIcon, value, StringComparison.Ordinal)) return;

            _FanSpeedModeImageIcon = value;
            RaisePropertyChanged("FanSpeedModeImageIcon");
        }
    }

    // 档位定位led灯
    /// <summary>
    /// 打开档位定位灯
    /// </summary>
    public bool GearPositionLedSwitch
    {
        get => _GearPositionLedSwitch;
        set
        {
            // The value is stored in Input, oc and the field, pushed to the factory, and sent at
            // once with SetGearPositionLEDService.
            if (_GearPositionLedSwitch != value)
            {
                Input.GearPositionLedSwitch = value;
                oc.GearPositionLedSwitch = value;
                _GearPositionLedSwitch = value;
                RaisePropertyChanged("GearPositionLedSwitch");
                SetConfig();
                sc["SetGearPositionLEDService"].Run(ref oc);
            }
        }
    }

    private bool _GearPositionLedSwitch;
    // 温度相关功能

    /// <summary>
    /// 温度点集合
    /// </summary>
    public ObservableCollection<TemperaturePoint> TemperaturePoints
    {
        get => _temperaturePoints;
        set
        {
            // Replacing the collection re-announces the drag commands; adding items raises only
            // the collection's own change events.
            if (object.Equals(_temperaturePoints, value)) return;
            _temperaturePoints = value;
            OnPropertyChanged(nameof(DragPointCommand));
            OnPropertyChanged(nameof(DragPointCompletedCommand));
            RaisePropertyChanged("TemperaturePoints");
        }
    }

    /// <summary>
    /// 曲线点集合
    /// </summary>
    public PointCollection CurvePoints
    {
        get => _curvePoints;
        set
        {
            // UpdateCurvePoints always assigns a new PointCollection, so every rebuild raises a
            // change.
            if (_curvePoints != value)
            {
                _curvePoints = value;
                OnPropertyChanged(nameof(CurvePoints));
            }
        }
    }

    private ObservableCollection<TemperaturePoint> _temperaturePoints;
    private PointCollection _curvePoints;

    /// <summary>
    /// 处理拖拽
    /// </summary>
    /// <param name="data"></param>
    private void OnDragPoint(DragData data)
    {
        // Moves a point by the drag delta, clamped to Y 10–198, and redraws the line; only Y
        // changes, not Rpm.
        if (data == null || data.Point == null) return;

        double newY = data.Point.Y + data.VerticalChange;

        // 简化限制逻辑
        newY = Math.Max(10, Math.Min(newY, 198)); // 限制Y在合理范围内

        data.Point.Y = newY;
        UpdateCurvePoints();
    }

    /// <summary>
    /// 更新曲线点
    /// </summary>
    private void UpdateCurvePoints()
    {
        // Queued on the UI thread: points are sorted by temperature before the line is built, so
        // it runs left to right whatever the collection order, and TemperaturePoints is read when
        // the queued work runs.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            var points = new PointCollection();
            foreach (var point in TemperaturePoints.OrderBy(p => p.Temperature))
            {
                points.Add(new Point(point.X, point.Y));
            }
            CurvePoints = points;
        });
    }

    /// <summary>
    /// 最大风扇转速Y坐标位置
    /// </summary>
    public double MaxRPMYPos
    {
        get => _MaxRPMYPos;
        set
        {
            if (_MaxRPMYPos == value) return;
            _MaxRPMYPos = value;
            OnPropertyChanged(nameof(MaxRPMYPos));
        }
    }
    private double _MaxRPMYPos = 0;

    /// <summary>
    /// 初始化温度点
    /// </summary>
    private void InitializeTemperaturePoints()
    {
        // Runs once until IsInitTempature is cleared again, which ReConnectDevice does after a
        // reopen.
        if (IsInitTempature)
        {
            return;
        }
        // The selected mode is loaded before the RPM range, as the setter requires, so later
        // lookups use the saved mode for this cooler.
        var config = IntelligentThermalConfig.Instance;

        // 先同步SelectedSmartModeIndex，确保根据当前功率模式加载正确的曲线数据
        SelectedSmartModeIndex = config.GetSelectedMode(CurrentCoolerType);
        MinRPM = config.GetCoolerMinRPM(CurrentCoolerType);
        MaxRPM = config.GetCoolerMaxRPM(CurrentCoolerType);

        // Fast-charge modes map to the config's power keys: CLASSIC 5v, SUPERCHARGE 9v,
        // SUPERCHARGE_MAX 20v, anything else 5v; SaveTemperaturePoints and UpdateTempCurve use the
        // same mapping.
        var powerMode = oc.FastChargeMode switch
        {
            FastChargeMode.CLASSIC => "5v",
            FastChargeMode.SUPERCHARGE => "9v",
            FastChargeMode.SUPERCHARGE_MAX => "20v",
            _ => "5v"
        };

        // 获取当前功率模式的最大RPM
        CurrentPowerModeMaxRPM = config.GetPowerModeMaxRPM(CurrentCoolerType, SelectedSmartModeIndex, powerMode);//CurrentPowerModeMaxRPM,拿到用于下面计算


        // Y of the power mode's ceiling line; with the default range 1300–3000 a ceiling of 2700
        // gives 198 × (1 − 1400/1700) ≈ 34.9.
        MaxRPMYPos = CalculateYFromRpm(CurrentPowerModeMaxRPM);

        if (CurrentPowerModeMaxRPM >= MaxRPM)
        {
            // A ceiling at or above the cooler maximum moves the line to 998, far below the
            // 198-high chart.
            MaxRPMYPos = 998;
        }

        // The curve is built again here because the SelectedSmartModeIndex setter may already have
        // built one with the RPM range that held before MinRPM and MaxRPM were reloaded.
        UpdateTempCurve();
        IsInitTempature = true;
        InitializeFanSpeedMode();
        AdvertiseCollection.WriteCache(oc.ConnectBLEDeviceType.ToString());
    }

    /// <summary>
    /// 初始化风扇模式
    /// </summary>
    private void InitializeFanSpeedMode()
    {
        // Each preset's level (helper value minus one) is set from the stored speed, using indices
        // 0 silent, 1 standard, 2 performance and 3 turbo.
        SilentFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, 0, Input.SilentFanSpeed) - 1;
        StandardFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, 1, Input.StandardFanSpeed) - 1;
        PerformanceFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, 2, Input.PerformanceFanSpeed) - 1;
        TurboFanSpeedLowMode = FanSpeedHelper.GetFanSpeedLowMode(output.ConnectBLEDeviceType, 3, Input.TurboFanSpeed) - 1;

        // The level setters above already built labels with GetFanSpeedStrByMode; these lines
        // replace them with GetFanSpeedLowModeStr.
        SilentFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedLowModeStr(output.ConnectBLEDeviceType, 0, Input.SilentFanSpeed);
        StandardFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedLowModeStr(output.ConnectBLEDeviceType, 1, Input.StandardFanSpeed);
        PerformanceFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedLowModeStr(output.ConnectBLEDeviceType, 2, Input.PerformanceFanSpeed);
        TurboFanSpeedLowModeStr = FanSpeedHelper.GetFanSpeedLowModeStr(output.ConnectBLEDeviceType, 3, Input.TurboFanSpeed);
    }

    /// <summary>
    /// 温度映射到X坐标
    /// </summary>
    private double CalculateXFromTemperature(double temperature)
    {
        // Linear map of 30–100 °C onto 0–246: 65 °C gives 35 × 246 / 70 = 123. Values outside the
        // range are not clamped.
        double MinTemp = 30;
        double MaxTemp = 100;
        double ChartWidth = 246;

        // 映射：30°C -> 0, 100°C -> 246
        return (temperature - MinTemp) * ChartWidth / (MaxTemp - MinTemp);
    }

    /// <summary>
    /// X坐标映射到温度
    /// </summary>
    private static int CalculateTemperatureFromX(double x)
    {
        // Inverse of the X map, truncated to int and clamped to 30–100: X 123 gives 65, and X 300
        // would give 130, which clamps to 100.
        double MinTemp = 30;
        double MaxTemp = 100;
        double ChartWidth = 246;

        // 映射：0 -> 30°C, 246 -> 100°C
        int temperature = (int)(MinTemp + (x * (MaxTemp - MinTemp)) / ChartWidth);

        // 确保在范围内
        return Math.Max(30, Math.Min(100, temperature));
    }
    /// <summary>
    /// 转速映射到Y坐标[标准]
    /// </summary>
    private double CalculateYFromRpm(int rpm)
    {
        // 用户动态可调
        double minRPM = MinRPM;
        // The top of the chart is MaxRPM and the bottom is MinRPM. With 1300–3000, 2150 rpm gives
        // 198 × (1 − 850/1700) = 99, 3000 gives 0 and 1300 gives 198. Speeds outside the range
        // land outside 0–198.
        double maxRPM = MaxRPM;
        double chartHeight = 198;


        // 反转映射：最大转速 -> Y=0（顶部），最小转速 -> Y=chartHeight（底部）
        return chartHeight * (1 - (rpm - minRPM) / (maxRPM - minRPM));
    }

    /// <summary>
    /// Y坐标映射到转速
    /// </summary>
    private ushort CalculateRpmFromY(double y)
    {
        // 用户动态可调
        double minRPM = MinRPM;
        // Inverse map, truncated and clamped to MinRPM–MaxRPM: Y 99 gives 3000 − 0.5 × 1700 =
        // 2150, and Y 250 falls below 1300 and so returns 1300.
        double maxRPM = MaxRPM;
        double chartHeight = 198;


        // 反转映射：Y=0（顶部）-> 最大转速，Y=chartHeight（底部）-> 最小转速
        int rpm = (int)(maxRPM - (y / chartHeight) * (maxRPM - minRPM));

        return (ushort)Math.Max(MinRPM, Math.Min(MaxRPM, rpm));
    }

    /// <summary>
    /// 拖拽点命令
    /// </summary>
    public ICommand DragPointCommand =>
        _dragPointCommand ?? (_dragPointCommand = new DelegateCommand<DragDeltaEventArgs>(HandleDragDelta));

    private ICommand _dragPointCommand;
    private ICommand _dragPointCompletedCommand;
    private ICommand _dragSpeedModePointCommand;
    private ICommand _dragSpeedModePointCompletedCommand;
    /// <summary>
    /// _operatingCts covers the 1000 ms IsOperating windows of the drag, apply and start-stop
    /// handlers; _operatingSmartModeCts covers the 2000 ms fan mode windows.
    /// </summary>
    private CancellationTokenSource _operatingCts;//执行BT操作的令牌取消
    private CancellationTokenSource _operatingSmartModeCts;//执行BT操作的令牌取消
    private ICommand _dragSpeedModePointDragStartedCommand;
    private ICommand _speedModePointClickCommand;

    /// <summary>
    /// 处理拖拽增量 阻止刚开始的拖拽
    /// </summary>
    /// <param name="e"></param>
    public void HandleDragDelta(DragDeltaEventArgs e)
    {
        // Null arguments, and drags whose source is not a Thumb with a TemperaturePoint as data
        // context, are ignored.
        if (e == null) return;

        // 获取拖拽的Thumb和对应的数据
        var thumb = e.OriginalSource as Thumb;
        var tempPoint = thumb?.DataContext as TemperaturePoint;

        if (tempPoint != null)
        {
            var currentIndex = TemperaturePoints.IndexOf(tempPoint);
            // A point that is no longer in TemperaturePoints is ignored.
            if (currentIndex < 0) return;

            // 计算新的Y坐标
            double newY = tempPoint.Y + e.VerticalChange;

            // 限制Y坐标在图表范围内 (0-198，图表底部)
            newY = Math.Max(0, Math.Min(198, newY));

            // 计算对应的RPM
            ushort rpm = CalculateRpmFromY(newY);

            // 关键限制：确保最热的点（最后一个点）不超过CurrentPowerModeMaxRPM（根据当前功率模式）
            rpm = Math.Max((ushort)MinRPM, Math.Min((ushort)CurrentPowerModeMaxRPM, rpm));

            // 确保相邻点之间的RPM递增（保持曲线的单调性）
            if (currentIndex > 0)
            {
                // After the clamp to MinRPM and the power-mode ceiling, the neighbors keep RPM
                // non-decreasing by index: with neighbors at 1800 and 2200, a drag to 2500 stops
                // at 2200 and a drag to 1500 stops at 1800.
                var prevPoint = TemperaturePoints[currentIndex - 1];
                var prevRpm = prevPoint.Rpm;
                rpm = Math.Max(rpm, prevRpm); // 当前点的RPM不能小于前一个点
            }

            if (currentIndex < TemperaturePoints.Count - 1)
            {
                var nextPoint = TemperaturePoints[currentIndex + 1];
                var nextRpm = nextPoint.Rpm;
                rpm = Math.Min(rpm, nextRpm); // 当前点的RPM不能大于后一个点
            }

            // 重新计算Y坐标，确保Y坐标与最终的RPM一致
            // 这样可以避免因为逻辑限制导致RPM和Y坐标不匹配的问题
            newY = CalculateYFromRpm(rpm);

            // 同时更新Y坐标，确保视觉和逻辑一致
            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                // Y is set before Rpm in the same queued action, so the Y notification raised by
                // the Rpm setter already sees the new position.
                tempPoint.Y = newY;
                tempPoint.Rpm = rpm;
                UpdateCurvePoints();
            });

            // SaveTemperaturePoints stores each point's Rpm as it stands when the save runs;
            // HandleDragCompleted saves the list again when the drag ends.
            SaveTemperaturePoints();
        }
    }

    /// <summary>
    /// 拖拽完成命令
    /// </summary>
    public ICommand DragPointCompletedCommand =>
        _dragPointCompletedCommand ?? (_dragPointCompletedCommand = new DelegateCommand<object>(HandleDragCompleted));

    /// <summary>
    /// 处理拖拽完成
    /// </summary>
    /// <param name="parameter"></param>
    public void HandleDragCompleted(object parameter)
    {
        SaveTemperaturePoints();
    }

    /// <summary>
    /// 滑块拖拽增量命令
    /// </summary>
    public ICommand DragSpeedModePointCommand =>
        _dragSpeedModePointCommand ?? (_dragSpeedModePointCommand = new DelegateCommand<DragDeltaEventArgs>(HandleDragSpeedModeDelta));

    /// <summary>
    /// 处理滑块拖拽增量
    /// </summary>
    /// <param name="e"></param>
    public void HandleDragSpeedModeDelta(DragDeltaEventArgs e)
    {
    }

    /// <summary>
    /// 滑块拖拽完成命令
    /// </summary>
    public ICommand DragSpeedModePointCompletedCommand =>
        _dragSpeedModePointCompletedCommand ?? (_dragSpeedModePointCompletedCommand = new DelegateCommand<object>(HandleDragSpeedModeCompleted));

    /// <summary>
    /// 处理滑块拖拽完成
    /// </summary>
    /// <param name="parameter"></param>
    public void HandleDragSpeedModeCompleted(object parameter)
    {
        // Maps FanSpeedLowMode through FanSpeedHelper to a device mode and speed, stores them in
        // oc and Input, and sends synchronously. IsOperating stays raised until 1000 ms after the
        // last such action, because a newer action cancels the older delay. The continuation uses
        // the caller's synchronization context, so this must run on the UI thread.
        IsOperating = true;
        _operatingCts?.Cancel();
        _operatingCts?.Dispose();
        _operatingCts = new CancellationTokenSource();
        (int anim, int speed) =FanSpeedHelper.GetFanSpeedMode(oc.ConnectBLEDeviceType, FanSpeedLowMode);
        oc.DeviceMode = (FanSpeedDeviceMode)anim;
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.SettingMode = (FanSpeedDeviceMode)anim;
        Input.TargetSpeed = (ushort)speed;
        sc["FanSpeedModeSettingService"].Run(ref oc);
        Task.Delay(1000, _operatingCts.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                IsOperating = false;
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// 滑块拖拽开始命令
    /// </summary>
    public ICommand DragSpeedModePointDragStartedCommand =>
        _dragSpeedModePointDragStartedCommand ?? (_dragSpeedModePointDragStartedCommand = new DelegateCommand<object>(HandleDragSpeedModeDragStarted));
    
    /// <summary>
    /// 速度模式点击命令
    /// </summary>
    public ICommand SpeedModePointClickCommand =>
        _speedModePointClickCommand ?? (_speedModePointClickCommand = new DelegateCommand<string>(HandleSpeedModePointClick));

    /// <summary>
    /// 处理速度模式点击
    /// </summary>
    /// <param name="mode">模式名称 (Silent, Standard, Performance, Turbo)</param>
    private void HandleSpeedModePointClick(string mode)
    {
        // Unknown names select nothing; ConfigAndRun afterwards sends only if a push was already
        // requested.
        switch (mode)
        {
            case "Silent":
                ExecuteMode1Click();
                break;
            case "Standard":
                ExecuteMode2Click();
                break;
            case "Performance":
                ExecuteMode3Click();
                break;
            case "Turbo":
                ExecuteMode4Click();
                break;
        }
        ConfigAndRun();
    }

    /// <summary>
    /// 处理滑块拖拽开始
    /// </summary>
    /// <param name="parameter"></param>
    public void HandleDragSpeedModeDragStarted(object parameter)
    {
        IsOperating = true;
    }

    /// <summary>
    /// 热门处理方案id0
    /// </summary>
    /// <param name="parameter"></param>
    public void HandleDragDrigerComplate(object parameter)
    {
        // Requests a configuration push on the next loop pass.
        TriggerConfig();
    }
    /// <summary>
    /// 应用默认风扇速度命令
    /// </summary>
    private ICommand _ApplayDefaultFanSpeedCmd;

    /// <summary>
    /// 应用默认风扇速度命令属性
    /// </summary>
    public ICommand ApplayDefaultFanSpeedCmd =>
        _ApplayDefaultFanSpeedCmd ?? (_ApplayDefaultFanSpeedCmd = new DelegateCommand(HandleApplayDefaultFanSpeed));

    /// <summary>
    /// 处理应用默认风扇速度
    /// </summary>
    public void HandleApplayDefaultFanSpeed()
    {
        // Gets the default speed for the device mode Output reports and sends it as the target
        // speed without changing the mode; it uses the same 1000 ms IsOperating window as the drag
        // handler.
        IsOperating = true;
        _operatingCts?.Cancel();
        _operatingCts?.Dispose();
        _operatingCts = new CancellationTokenSource();
        int speed = FanSpeedHelper.GetDefaultFanSpeed(oc.ConnectBLEDeviceType, (int)output.DeviceMode);
        oc.FanSpeedConsultResult.TargetSpeed = (ushort)speed;
        Input.TargetSpeed = (ushort)speed;
        sc["FanSpeedModeSettingService"].Run(ref oc);
        Task.Delay(1000, _operatingCts.Token).ContinueWith(t =>
        {
            if (!t.IsCanceled)
            {
                IsOperating = false;
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// 保存温度点配置
    /// </summary>
    private void SaveTemperaturePoints()
    {
        // Saves the curve under cooler type, selected mode, power key and the cpu component, as
        // (temperature, rpm) pairs in collection order.
        var config = IntelligentThermalConfig.Instance;
        var powerMode = oc.FastChargeMode switch
        {
            FastChargeMode.CLASSIC => "5v",
            FastChargeMode.SUPERCHARGE => "9v",
            FastChargeMode.SUPERCHARGE_MAX => "20v",
            _ => "5v"
        };
        var component = "cpu" ; // 只有cpu组件

        var points = TemperaturePoints.Select(p => (p.Temperature, p.Rpm)).ToList();
        config.UpdateTempSpeedCurve(CurrentCoolerType, SelectedSmartModeIndex, powerMode, component, points);
    }

    /// <summary>
    /// 当前选中的智能模式索引
    /// </summary>
    public int SelectedSmartModeIndex
    {
        get => _selectedSmartModeIndex;
        set
        {
            if (_selectedSmartModeIndex == value) return;
            _selectedSmartModeIndex = value;
            // A new mode first rebuilds the curve from that mode's stored points and then saves
            // the choice; modes 0 and 1 allow curve editing, and every other index hides it.
            OnPropertyChanged(nameof(DragPointCommand));
            OnPropertyChanged(nameof(DragPointCompletedCommand));
            RaisePropertyChanged("SelectedSmartModeIndex");
            UpdateTempCurve();

            // 保存模式选择
            IntelligentThermalConfig.Instance.UpdateSelectedMode(CurrentCoolerType, SelectedSmartModeIndex);

            // 根据[smart3]模式设置曲线编辑状态
            if (SelectedSmartModeIndex == 0 || SelectedSmartModeIndex == 1)
            {
                // [static]或[smart1]模式：启用曲线编辑功能
                IsCurveEditable = Visibility.Visible;
            }
            else
            {
                // [smart2] 或者 [smart3]  模式：禁用曲线编辑功能
                IsCurveEditable = Visibility.Collapsed;
            }
        }
    }
    private int _selectedSmartModeIndex;
    /// <summary>
    /// 刷新曲线
    /// </summary>
    private void UpdateTempCurve()
    {
        // A fresh collection is assigned first and then filled from the stored points for this
        // cooler, mode, power key and component, each mapped to chart coordinates; the line is
        // queued afterwards.
        TemperaturePoints = new ObservableCollection<TemperaturePoint>();
        var config = IntelligentThermalConfig.Instance;
        var powerMode = oc.FastChargeMode switch
        {
            FastChargeMode.CLASSIC => "5v",
            FastChargeMode.SUPERCHARGE => "9v",
            FastChargeMode.SUPERCHARGE_MAX => "20v",
            _ => "5v"
        };
        var component = "cpu" ; // 只有cpu组件
        var pts = config.GetTempSpeedPoints(CurrentCoolerType, SelectedSmartModeIndex, powerMode, component);
        foreach (var (t, rpm) in pts)
        {
            var p = new TemperaturePoint
            {
                Temperature = t,
                Rpm = rpm,
                X = CalculateXFromTemperature(t),
                Y = CalculateYFromRpm(rpm) // 将RPM转换为Y坐标
            };
            TemperaturePoints.Add(p);
        }
        UpdateCurvePoints();
    }

    /// <summary>
    /// 智能启停按钮选择项索引
    /// </summary>
    public int SelectedSmartStartStopModeIndex
    {
        get => _selectedSmartStartStopModeIndex;
        set
        {
            if (_selectedSmartStartStopModeIndex != value)
            {
                // Stores the mode in Input and oc, pushes the settings and sends
                // SetSmartStartStopService synchronously, inside the 1000 ms IsOperating window it
                // shares with the drag and apply handlers.
                _operatingCts?.Cancel();
                _operatingCts?.Dispose();
                _operatingCts = new CancellationTokenSource();
                IsOperating = true;
                Input.SmartStartStopMode = (SmartStartStopMode)value;
                _selectedSmartStartStopModeIndex = value;
                oc.SmartStartStopMode = Input.SmartStartStopMode;
                RaisePropertyChanged("SelectedSmartStartStopModeIndex");
                SetConfig();
                sc["SetSmartStartStopService"].Run(ref oc);
                Task.Delay(1000, _operatingCts.Token).ContinueWith(t =>
                {
                    if (!t.IsCanceled)
                    {
                        IsOperating = false;
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
    private int _selectedSmartStartStopModeIndex;

    /// <summary>
    /// 删除颜色命令
    /// </summary>
    public ICommand DeleteColorCommand => _deleteColorCommand ?? (_deleteColorCommand = new DelegateCommand(DeleteColor));
    private ICommand _deleteColorCommand;

    /// <summary>
    /// 删除颜色
    /// </summary>
    private void DeleteColor()
    {
        // Requires more than one color and a valid index, so at least one color always remains;
        // for example, with three colors and index 1 the middle one is removed.
        if (SelectedColors.Count > 1 && SelectedColorIndex >= 0 && SelectedColorIndex < SelectedColors.Count)
        {
            SelectedColors.RemoveAt(SelectedColorIndex);
            TriggerConfig();
            IsColorSelectorOpen = false;
        }
    }

    /// <summary>
    /// 是否显示删除颜色按钮
    /// </summary>
    public Visibility IsShowDeleteColorButton
    {
        get
        {
            return _isShowDeleteColorButton;
        }
        set
        {
            if (_isShowDeleteColorButton == value) return;
            _isShowDeleteColorButton = value;
            RaisePropertyChanged("IsShowDeleteColorButton");
        }
    }
    private Visibility _isShowDeleteColorButton;


    /// <summary>
    /// 选择的颜色集合
    /// </summary>
    public ObservableCollection<System.Drawing.Color> SelectedColors
    {
        get => _selectedColors;
        set
        {
            if (object.Equals(_selectedColors, value)) return;
            _selectedColors = value;
            OnPropertyChanged(nameof(SpeedModePointClickCommand));//前面会初始化对应参数，在初始化期间一直调用会导致bug
            OnPropertyChanged(nameof(DeleteColorCommand));
            OnPropertyChanged(nameof(AddColorCommand));
            OnPropertyChanged(nameof(ColorClickCommand));
            RaisePropertyChanged("SelectedColors");
        }
    }
    private ObservableCollection<System.Drawing.Color> _selectedColors;

    /// <summary>
    /// 添加颜色命令
    /// </summary>
    public ICommand AddColorCommand => _addColorCommand ?? (_addColorCommand = new DelegateCommand(AddColor));
    private ICommand _addColorCommand;

    /// <summary>
    /// 添加颜色
    /// </summary>
    private void AddColor()
    {
        // The limit comes from the current smart or normal BS2 mode; at the limit the click does
        // nothing.
        var rgbMode = SmartModeChecked ? Input.BS2SmartRGBMode : Input.BS2RGBMode;
        if (SelectedColors.Count < Input.RGBConfig.ExtRGBConfig[rgbMode].MaxColorNum)
        {
            SelectedColors.Add(Color.Blue);//默认添加的观看
            TriggerConfig();
        }
    }

    /// <summary>
    /// 颜色选择器是否打开
    /// </summary>
    public bool IsColorSelectorOpen
    {
        get => _isColorSelectorOpen;
        set
        {
            if (_isColorSelectorOpen == value) return;
            _isColorSelectorOpen = value;
            RaisePropertyChanged("IsColorSelectorOpen");
        }
    }
    private bool _isColorSelectorOpen;

    /// <summary>
    /// 当前选中的颜色元素
    /// </summary>
    public UIElement CurrentSelectedColorElement
    {
        get => _currentSelectedColorElement;
        set
        {
            if (object.Equals(_currentSelectedColorElement, value)) return;
            _currentSelectedColorElement = value;
            RaisePropertyChanged("CurrentSelectedColorElement");
        }
    }
    private UIElement _currentSelectedColorElement;

    /// <summary>
    /// BS2选择的颜色
    /// </summary>
    public System.Drawing.Color SelectedBS2Color
    {
        get => _selectedBS2Color;
        set
        {
            if (_selectedBS2Color == value) return;
            _selectedBS2Color = value;
            RaisePropertyChanged("SelectedBS2Color");

            // 当选择的颜色发生变化时，更新SelectedColors中对应的颜色
            UpdateSelectedColor();
        }
    }
    private System.Drawing.Color _selectedBS2Color;

    /// <summary>
    /// 幻彩的8组预制颜色
    /// </summary>
    public static List<Color> TwinkleColorList;

    /// <summary>
    /// 选中的颜色索引
    /// </summary>
    public int SelectedColorIndex
    {
        get => _selectedColorIndex;
        set
        {
            // Changing the index re-announces the delete and color-click commands, whose handlers
            // read it.
            if (_selectedColorIndex == value) return;
            _selectedColorIndex = value;
            OnPropertyChanged(nameof(DeleteColorCommand));
            OnPropertyChanged(nameof(ColorClickCommand));
            RaisePropertyChanged("SelectedColorIndex");
        }
    }

    /// <summary>
    /// 选中颜色的画刷
    /// </summary>
    public SolidColorBrush SelectedBrush
    {
        get;
        set
        {
            if (object.Equals(field, value)) return;
            field = value;
            OnPropertyChanged(nameof(SelectedBrush));
        }
    }

    /// <summary>
    /// 颜色选择器的值
    /// </summary>
    public double ColorSelectorValue
    {
        get
        {
            return colorSelectorValue;
        }
        set
        {
            // The value is used as the hue for ConvertUtils.HsbToRgb at full saturation and
            // brightness. The result is shown in SelectedBrush and written into the selected slot
            // when the index is valid. Nothing is sent here; the slot reaches the device with the
            // next configuration push.
            if (colorSelectorValue == value) return;
            colorSelectorValue = value;

            // 更新选中颜色
            System.Drawing.Color drawingColor = ConvertUtils.HsbToRgb(value, 1, 1);
            // 更新当前选中颜色
            SelectedBrush = new SolidColorBrush(new System.Windows.Media.Color
            {
                R = drawingColor.R,
                G = drawingColor.G,
                B = drawingColor.B,
                A = 255,
            });

            // 更新SelectedColors中对应的颜色
            if (SelectedColorIndex >= 0 && SelectedColorIndex < SelectedColors.Count)
            {
                SelectedColors[SelectedColorIndex] = System.Drawing.Color.FromArgb(255, drawingColor.R, drawingColor.G, drawingColor.B);
            }

            RaisePropertyChanged("ColorSelectorValue");
        }
    }
    private double colorSelectorValue;

    /// <summary>
    /// 选择颜色命令
    /// </summary>
    public ICommand SelectColorCommand => _selectColorCommand ?? (_selectColorCommand = new DelegateCommand<object>(ExecuteSelectColor));
    private ICommand _selectColorCommand;

    /// <summary>
    /// 执行选择颜色操作
    /// </summary>
    /// <param name="parameter"></param>
    private void ExecuteSelectColor(object parameter)
    {
        // The parameter's text must parse as an integer; null or anything else leaves the
        // selection and the picker unchanged. The index is not range-checked here, because the
        // handlers that use it check it.
        if (parameter != null)
        {
            if (int.TryParse(parameter.ToString(), out int index))
            {
                SelectedColorIndex = index;
                IsColorSelectorOpen = true;
            }
        }
    }

    /// <summary>
    /// 更新SelectedColors中对应的颜色
    /// </summary>
    private void UpdateSelectedColor()
    {
        // 在SelectedColors中找到与当前选中颜色相同的颜色
        if (SelectedColors.Contains(SelectedBS2Color))
        {
            // 找到该颜色在集合中的索引
            var index = SelectedColors.IndexOf(SelectedBS2Color);
            // 找到后，将选中颜色替换为该颜色
            SelectedColors[index] = SelectedBS2Color;
        }
    }

    /// <summary>
    /// 是否显示曲线编辑
    /// </summary>
    public Visibility IsCurveEditable
    {
        get => _isCurveEditable;
        set
        {
            if (_isCurveEditable != value)
            {
                _isCurveEditable = value;
                RaisePropertyChanged("IsCurveEditable");
            }
        }

    }
    private Visibility _isCurveEditable;

    /// <summary>
    /// 是否显示IP
    /// </summary>
    public Visibility IsIpVisible
    {
        get
        {
            return _isIpVisible;
        }
        set
        {
            if (_isIpVisible == value) return;
            _isIpVisible = value;
            RaisePropertyChanged("IsIpVisible");
        }
    }
    private Visibility _isIpVisible = Visibility.Collapsed;

    /// <summary>
    /// 颜色点击命令
    /// </summary>
    public ICommand ColorClickCommand => _colorClickCommand ?? (_colorClickCommand = new DelegateCommand<string>(ExecuteColorClick));
    private ICommand _colorClickCommand;

    /// <summary>
    /// 执行颜色点击
    /// </summary>
    /// <param name="colorName"></param>
    private void ExecuteColorClick(string colorName)
    {
        try
        {
            // Writes a fixed opaque color into the selected slot, requests a push and closes the
            // picker; an index outside the list, or a null list, does nothing. Errors are logged
            // and the picker is closed.
            if (SelectedColorIndex >= 0 && SelectedColorIndex < SelectedColors?.Count)
            {
                var flySaphireColor = System.Drawing.Color.FromArgb(255, 255, 185, 0);
                SelectedColors[SelectedColorIndex] = flySaphireColor;
                TriggerConfig();
                IsColorSelectorOpen = false;
            }
        }
        catch (Exception ex)
        {
            FLog.LogException(ex);
            IsColorSelectorOpen = false;
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// 可拖拽的温度点类型
    /// </summary>
    public class TemperaturePoint : INotifyPropertyChanged
    {
        /// <summary>
        /// Point on the temperature curve. Only the Rpm setter raises notifications, and it raises
        /// Y and TooltipText too, so a Y change reaches bindings only through a later Rpm change.
        /// </summary>
        private double _x;
        private double _y;
        private double _temperature;
        private ushort _rpm;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is given; the Rpm setter passes
        /// its names explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// X坐标
        /// </summary>
        public double X
        {
            get => _x;
            set => _x = value;
        }

        /// <summary>
        /// Y坐标
        /// </summary>
        public double Y
        {
            get => _y;
            set => _y = value;
        }

        /// <summary>
        /// 温度
        /// </summary>
        public double Temperature
        {
            get => _temperature;
            set => _temperature = value;
        }

        /// <summary>
        /// RPM
        /// </summary>
        public ushort Rpm
        {
            get => _rpm;
            set
            {
                // An equal value raises nothing, so setting the same Rpm after moving Y does not
                // refresh the Y binding.
                if (_rpm != value)
                {
                    _rpm = value;
                    OnPropertyChanged(nameof(Rpm));
                    OnPropertyChanged(nameof(Y));
                    OnPropertyChanged(nameof(TooltipText));
                }
            }
        }

        /// <summary>
        /// 提示文本
        /// </summary>
        public string TooltipText => $"{Temperature}°C, {Rpm}rpm";
    }

    /// <summary>
    /// 拖拽数据类型
    /// </summary>
    public class DragData
    {
        /// <summary>
        /// 温度点
        /// </summary>
        public TemperaturePoint Point { get; set; }

        /// <summary>
        /// 垂直变化
        /// </summary>
        public double VerticalChange { get; set; }
    }


    /// <summary>
    /// 拖拽点事件参数
    /// </summary>
    public class DragPointEventArgs
    {
        /// <summary>
        /// Carries the dragged point together with its horizontal and vertical drag deltas.
        /// </summary>
        public TemperaturePoint TemperaturePoint
        {
            get;
            set;
        }

        /// <summary>
        /// 水平位置变化
        /// </summary>
        public double HorizontalChange
        {
            get;
            set;
        }

        /// <summary>
        /// 垂直位置变化
        /// </summary>
        public double VerticalChange
        {
            get;
            set;
        }
    }
}
