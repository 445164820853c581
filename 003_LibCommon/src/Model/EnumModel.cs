/*
 * Declares enums whose numbers are passed between processes and compared as numbers. Each enum
 * numbers its main members implicitly from 0, then adds alias names that reuse those values
 * instead of creating new ones. For example, FDGConncetType.Dongle and Wireless are both 1.
 */
namespace LibCommon.Model
{
    /// <summary>
    /// Auto is 0 and Custom is 1. AdaptivePress is another name for 0, not a third value.
    /// </summary>
    public enum TriggerTypeEnum
    {
        Auto,
        Custom,

        // Name used by the app for the same value.
        AdaptivePress = Auto
    }
    /// <summary>
    /// UnBund is 0, the default of an unset field, and Off names the same 0.
    /// </summary>
    public enum TriggerVibBindType
    {
        UnBund,
        Type1,
        Type2,

        // Name used by the app for the same value.
        Off = UnBund
    }
    /// <summary>
    /// The main members run from All at 0 to TriggerF3Test at 6. The alias block then reuses
    /// earlier values, and Save and GamePadSpaceId carry the explicit values 7 and 8.
    /// </summary>
    public enum FDGComPtoActionParams
    {
        All,
        Basic,
        KeyMap,
        Thumb,
        MotionSensor,
        Trigger,
        TriggerF3Test,

        // Names used by the app: aliases of the values above, then the values it adds.
        Default = All,
        AccessoriesId_Trigger = TriggerF3Test,
        G_PARAM_TRIGGER_TEST = TriggerF3Test,
        /// <summary>
        /// The explicit 7 matters: a member without a value added after TriggerF3Test would also
        /// become 7 and would silently turn into an alias of Save.
        /// </summary>
        Save = 7,
        GamePadSpaceId = 8
    }
    /// <summary>
    /// Values come only from position: UpdateGamepadInfo is 0 and each following main member adds
    /// 1, up to BLEDeviceUnConnect at 91. Inserting or removing a member anywhere above shifts
    /// every later number, for example GetUUID away from 31, so sender and receiver must be built
    /// from the same list.
    /// </summary>
    public enum FDGComPtoAction
    {
        /// <summary>
        /// Being 0, this is the value of an unset or default action field.
        /// </summary>
        UpdateGamepadInfo,
        GamepadConnect,
        GamepadUnConnect,
        UpdateGamepadInfoNotify,

        GetGamepadConfigInfo,
        UpdateGamepadConfigInfo,
        ApplyGamepadConfigInfo,
        ApplyGamepadConfigCB,

        ApplyKbMoConfigInfo,
        ApplyKbMoConfigInfoCB,

        /// <summary>
        /// ApplyScreenPic is 10 and its reply ApplyScreenPicCB is 11.
        /// </summary>
        ApplyScreenPic,
        ApplyScreenPicCB,
        GetScreenInfo,
        GetScreenInfoCB,
        ApplyScreenInfo,
        ApplyScreenInfoCB,
        ApplyScreenSinglePicSuccessCB,

        ListenOperationData,
        ListenOperationDataCB,
        StopOperationData,

        ListenOperationMappingData,
        ListenOperationMappingDataCB,
        StopOperationMappingData,
        ApplyGamepadTriggerData,

        /// <summary>
        /// GetGamepadInfo is 24, so GET_GAMEPAD_INFO and ACTION_RECEIVE_UDP_FROM_CLIENT_FIND below
        /// also send 24.
        /// </summary>
        GetGamepadInfo,
        GetGamepadInfoCB,

        /// <summary>
        /// SwitchMode is 26, followed by the three concrete switches: XInput at 27, DInput at 28
        /// and OAT at 29.
        /// </summary>
        SwitchMode,
        SwitchXInputMode,
        SwitchDInputMode,
        SwitchOATMode,

        NoticeFMUpgrade,

        GetUUID,
        GetUUIDCB,

        GetSleepTime,
        GetSleepTimeCB,

        GetAllFuncSetConfig,
        GetAllFuncSetConfigCB,
        SetSwitchConfig,
        GetSwitchConfig,
        GetSwitchConfigCB,

        ApplySleepTime,
        SetFuncConfigTriggerEliminateJitter,
        SetFuncConfigJoyAutoCorrect,
        SetJsResolution,
        SetReturnRate,
        SetJsLineCenterSens,
        SetJSRebounceAlgorithm,
        SetJSRoundTypeCmd,
        UpdateGamepadId,
        UpdateGamepadIdRead,

        MenuFuncCB,

        NRFLossCount,
        NRFLossCountCB,

        ServiceLog,
        StopCheck,

        //驱动安装
        GetDriverInfo,
        GetDriverInfoCB,
        UnInstallDriverService,

        SwitchKeyMouService,

        UpgradeCmd,
        TmpUpdateTriggerInfo,
        GameModServiceNotify,
        ApplyModConfig,
        NotifyModUDPState,
        GetGamepadConfigId,
        GetGamepadConfigIdCB,
        GetKeyBurst,
        GetKeyBurstCB,
        SetKeyBurst,
        SetKeyBurstCB,

        ApplyTempConfig,
        ApplyTempConfigCB,

        ApplyTempLEDConfig,
        ApplyTempLEDConfigCB,

        SaveFlashConfig,
        SaveFlashConfigCB,

        TestMotor,

        ReadConfigRandom,
        ReadConfigRandomCB,

        ReadAllConfigRandom,
        ReadAllConfigRandomCB,

        SwichConfigID,
        SwichConfigIDCB,

        //配置映射相关
        SwichGamepadMapConfig,      //配置映射
        /// <summary>
        /// GetGamepadMapConfig is 84 and its reply is 85, right after SwichGamepadMapConfig at 83.
        /// </summary>
        GetGamepadMapConfig,
        GetGamepadMapConfigCB,

        //ip模式切换，设备切换
        ChangeIPDeviceID,

        ApplyDefault,

        JoystickTriggerCalibration,

        ApplyKeyboardMouse,

        BLEDeviceConnect,
        /// <summary>
        /// BLEDeviceUnConnect is 91, the highest value in the enum, and every name below reuses one
        /// of 0..91.
        /// </summary>
        BLEDeviceUnConnect,

        // The app (007) and the service (008) name the same messages differently. Both send and
        // switch on the number, so each of their names is an alias of the value above that
        // means the same; a name with no counterpart would get a new value after 91.
        Connect = GamepadConnect,
        UnConnect = GamepadUnConnect,
        /// <summary>
        /// Because aliases share a number, a switch may hold a case for only one of
        /// READ_GAMEPAD_CONFIG, ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_REQUEST and GetGamepadConfigInfo,
        /// which are all 4. A second such label is a compile error, and ToString on that value may
        /// return any of the three names.
        /// </summary>
        READ_GAMEPAD_CONFIG = GetGamepadConfigInfo,
        ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_REQUEST = GetGamepadConfigInfo,
        UpdateGamepadConfig = UpdateGamepadConfigInfo,
        APPLY_GAMEPAD_CONFIG = ApplyGamepadConfigInfo,
        ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_APPLY = ApplyGamepadConfigInfo,
        ApplyResult = ApplyGamepadConfigCB,
        APPLY_KBMO_SPECIFY_CONFIG = ApplyKbMoConfigInfo,
        ACTION_RECEIVE_FOR_KM_CONFIG_APPLY = ApplyKbMoConfigInfo,
        APPLY_SCREEN_PIC = ApplyScreenPic,
        ACTION_RECEIVE_FOR_SCREEN_PIC = ApplyScreenPic,
        ApplyScreenResult = ApplyScreenPicCB,
        ACTION_EVENT_GAMEPAD_APPLY_SCREEN_PIC_RESULT = ApplyScreenPicCB,
        GET_GAMEPAD_SCREEN_INFO = GetScreenInfo,
        ACTION_RECEIVE_FOR_SCREEN_INFO = GetScreenInfo,
        UpdateScreenInfo = GetScreenInfoCB,
        UPDATE_GAMEPAD_SCREEN_INFO = ApplyScreenInfo,
        ACTION_RECEIVE_FOR_SCREEN_APPLY = ApplyScreenInfo,
        ApplyScreenSuccess = ApplyScreenSinglePicSuccessCB,
        ACTION_EVENT_GAMEPAD_APPLY_SCREEN_SINGLE_PIC_SUCCESS = ApplyScreenSinglePicSuccessCB,
        /// <summary>
        /// START_LISTEN_GAMEPAD_DATA and the name after it both send 17, the value of
        /// ListenOperationData.
        /// </summary>
        START_LISTEN_GAMEPAD_DATA = ListenOperationData,
        ACTION_RECEIVE_START_IMPORT_SCAN_CODE = ListenOperationData,
        GetNativeGamepadKeyCB = ListenOperationDataCB,
        ACTION_EVENT_GAMEPAD_UPDATE_NATIVE_DATA_NOTICE = ListenOperationDataCB,
        STOP_LISTEN_GAMEPAD_DATA = StopOperationData,
        ACTION_RECEIVE_STOP_IMPORT_SCAN_CODE = StopOperationData,
        START_LISTEN_MAPPING_DATA = ListenOperationMappingData,
        ACTION_RECEIVE_START_KEY_SWITCH = ListenOperationMappingData,
        GetMappingGamepadKeyCB = ListenOperationMappingDataCB,
        ACTION_EVENT_GAMEPAD_MAPPING_DATA_NOTICE = ListenOperationMappingDataCB,
        STOP_LISTEN_MAPPING_DATA = StopOperationMappingData,
        ACTION_RECEIVE_STOP_KEY_SWITCH = StopOperationMappingData,
        SET_TRIGGER_CONFIG = ApplyGamepadTriggerData,
        ACTION_SWITCH_TRIGGER_MODE = ApplyGamepadTriggerData,
        GET_GAMEPAD_INFO = GetGamepadInfo,
        ACTION_RECEIVE_UDP_FROM_CLIENT_FIND = GetGamepadInfo,
        SET_GAMEPAD_XINPUT_MODE = SwitchXInputMode,
        ACTION_SWITCH_TO_XINPUT_MODE = SwitchXInputMode,
        SET_GAMEPAD_DINPUT_MODE = SwitchDInputMode,
        ACTION_SWITCH_TO_ANDROID_MODE = SwitchDInputMode,
        SET_GAMEPAD_OTA_XINPUT_MODE = SwitchOATMode,
        ACTION_SWITCH_TO_IDLE = SwitchOATMode,
        NOTIFY_UPGRADE = NoticeFMUpgrade,
        ACTION_UPGRADE_PROCESS_CHANGE = NoticeFMUpgrade,
        GET_UUID = GetUUID,
        ACTION_RECEIVE_FOR_4K_OPERATE_CHECK_GAMEPAD_UUID = GetUUID,
        GetGamepadUUID = GetUUIDCB,
        GET_SPACE_SLEEP_TIME = GetSleepTime,
        ACTION_GET_AUTO_SLEEP_TIME = GetSleepTime,
        SCAN_ALL_GAMEPAD_CONFIG = GetAllFuncSetConfig,
        ACTION_GET_CFG_FUC_SET = GetAllFuncSetConfig,
        GamepadConfigMapStatus = GetAllFuncSetConfigCB,
        SWICTH_Config = SetSwitchConfig,
        ACTION_SET_CFG_FUC_SET_SWITCH = SetSwitchConfig,
        SET_SPACE_SLEEP_TIME = ApplySleepTime,
        ACTION_SET_AUTO_SLEEP_TIME = ApplySleepTime,
        TOGGLE_ELIMINATE_JITTER = SetFuncConfigTriggerEliminateJitter,
        ACTION_SET_FUC_SET_TRIGGER_ELIMINATE_JITTER = SetFuncConfigTriggerEliminateJitter,
        JOY_AUTO_ADJUST = SetFuncConfigJoyAutoCorrect,
        ACTION_SET_FUC_SET_JS_SCREEN_CENTER = SetFuncConfigJoyAutoCorrect,
        SET_SPACE_RESOLUTION = SetJsResolution,
        ACTION_SET_FUC_SET_JS_RESOLUTION = SetJsResolution,
        SET_SPACE_RETURN_RATE = SetReturnRate,
        ACTION_SET_FUC_SET_JS_RETURN_RATE = SetReturnRate,
        SET_SPACE_SENSITIVITY = SetJsLineCenterSens,
        ACTION_SET_FUC_SET_JS_INTERVAL = SetJsLineCenterSens,
        TOGGLE_JS_REBOUCE = SetJSRebounceAlgorithm,
        ACTION_SET_FUC_SET_JSHEIGHTFILTER_REBPUNCE_ALGORITHM = SetJSRebounceAlgorithm,
        SET_SPACE_ROUND_TYPE = SetJSRoundTypeCmd,
        ACTION_SET_FUC_SET_JS_ROUND = SetJSRoundTypeCmd,
        UpdateGamepadIdActive = UpdateGamepadIdRead,
        ServiceMenuFunc = MenuFuncCB,
        GAMEPAD_COUNT = NRFLossCount,
        ACTION_RECEIVE_FOR_SEND_NRF_LOSS_PACKAGE_CMD = NRFLossCount,
        GetGamepadCount = NRFLossCountCB,
        SET_SERVICE_LOG = ServiceLog,
        ACTION_RECEIVE_FOR_SERVICE_LOG_CMD = ServiceLog,
        ACTION_SEND_CHECK_STATUS_CMD = StopCheck,
        GET_DRIVER_STATE = GetDriverInfo,
        ACTION_SEND_DRIVER_INFO_CMD = GetDriverInfo,
        UNINSTALL_DRIVER = UnInstallDriverService,
        ACTION_RECEIVE_FOR_DRIVER_UNINSTALL_CMD = UnInstallDriverService,
        SMART_VIRTUAL = SwitchKeyMouService,
        ACTION_SWITCH_KEY_MOU_SERVICE_MODE = SwitchKeyMouService,
        UPGRADE_GAMEPAD = UpgradeCmd,
        ACTION_SEND_UPGRADE_CMD = UpgradeCmd,
        SET_TRIGGER_VIBRATION = TmpUpdateTriggerInfo,
        ACTION_SEND_TMP_TRIGGER_CMD = TmpUpdateTriggerInfo,
        ServiceAutoTriggerNotify = GameModServiceNotify,
        SET_MOD_CONFIG = ApplyModConfig,
        ACTION_RECEIVE_FOR_MOD_APPLY = ApplyModConfig,
        ServiceAutoTriggerUDPNotify = NotifyModUDPState,
        READ_GAMEPAD_CONFIG_ONLY_ID = GetGamepadConfigId,
        ACTION_RECEIVE_GET_CONFIG_ID = GetGamepadConfigId,
        UpdateGamepadConfigId = GetGamepadConfigIdCB,
        READ_KEYBURST_CONFIG = GetKeyBurst,
        ACTION_GET_KEY_BURST = GetKeyBurst,
        KeyBurstCBSingle = GetKeyBurstCB,
        SET_KEYBURST_CONFIG = SetKeyBurst,
        ACTION_SET_KEY_BURST = SetKeyBurst,
        SET_GAMEPAD_TMP_CONFIG = ApplyTempConfig,
        ACTION_BUILD_FLASH_FMT = ApplyTempConfig,
        WriteFlashConfigCB = ApplyTempConfigCB,
        ADVANCED_LED_SETTING = ApplyTempLEDConfig,
        ACTION_BUILD_FLASH_LED_FMT = ApplyTempLEDConfig,
        WriteFlashNewConfigCB = ApplyTempLEDConfigCB,
        SAVE_FLASH_CONFIG = SaveFlashConfig,
        ACTION_SAVE_DATA_FLASH_CFG = SaveFlashConfig,
        SaveAllConfig = SaveFlashConfigCB,
        TEST_MOTOR = TestMotor,
        ACTION_TEST_MOTOR = TestMotor,
        READ_RANDOM_ID = ReadConfigRandom,
        ACTION_GET_RANDOM = ReadConfigRandom,
        GetGamepadRandomConfig = ReadConfigRandomCB,
        READ_ALL_RANDOM_ID = ReadAllConfigRandom,
        ACTION_READ_ALL_CONFIG_RANDOM_ID = ReadAllConfigRandom,
        ReadAllRandomIDCB = ReadAllConfigRandomCB,
        CHANGE_GAMEPAD_CONFIG = SwichConfigID,
        ACTION_SWITCH_CONFIG = SwichConfigID,
        SwitchConfigCB = SwichConfigIDCB,
        SWICTH_GAMEPAD_MAP_CONFIG = SwichGamepadMapConfig,
        ACTION_SWITCH_XINPUT_MAP = SwichGamepadMapConfig,
        SWITCH_CONNECTION_MODE = ChangeIPDeviceID,
        ACTION_DEBUG_USER_IP = ChangeIPDeviceID,
        RESUME_ORIGINAL_CONFIG = ApplyDefault,
        ACTION_DEFAULT_NO_CONFIG_TYPE = ApplyDefault,
        JOYSTICK_TRIGGER_CAL = JoystickTriggerCalibration,
        ACTION_CALIBRATION = JoystickTriggerCalibration,
        KBMO_PATTERN = ApplyKeyboardMouse,
        ACTION_BUILD_FLASH_KEY_FMT = ApplyKeyboardMouse,
        BLEDeviceConnected = BLEDeviceConnect,
        ACTION_EVENT_BLE_DEVICE_CONNECT = BLEDeviceConnect,
        BLEDeviceDisconnected = BLEDeviceUnConnect,
        /// <summary>
        /// A member without a value appended after this line would take this value plus one, 92,
        /// which is the next free number.
        /// </summary>
        ACTION_EVENT_BLE_DEVICE_DISCONNECT = BLEDeviceUnConnect
    }

    /// <summary>
    /// unknow is 0, so a default or unset FDGConncetType reads as unknow. wireless is 1, wired is 2
    /// and BLE is 3.
    /// </summary>
    public enum FDGConncetType
    {
        unknow,
        wireless,
        wired,
        BLE,

        // Names that the app and the service use for the same values: through the dongle
        // (2.4G) is wireless, a direct USB cable is wired.
        WIRELESS = wireless,
        Wireless = wireless,
        WIFI = wireless,
        Dongle = wireless,
        FDG_CONNECT_TYPE_DONGLE = wireless,
        DongleConnect = wireless,
        DUAL_MODE = wireless,
        WIRED = wired,
        Wire = wired,
        FDG_CONNECT_TYPE_USB = wired,
        DirectConnect = wired,
        SINGLE_MODE = wired,
        Bluetooth = BLE
    }
    /// <summary>
    /// 自动触发映射模式
    /// </summary>
    public enum AutoTriggerMapMode
    {
        /// <summary>
        /// Lannomex is 0 and PS5 is 1. Stand and Compatible name 0, while PS and DirectConnect name
        /// 1.
        /// </summary>
        Lannomex,
        PS5,

        // Names used by the app and 009: the mod path and the direct (virtual PS5 pad) path.
        Stand = Lannomex,
        Compatible = Lannomex,
        PS = PS5,
        /// <summary>
        /// This DirectConnect is 1, while FDGConncetType.DirectConnect is 2. The two share a name
        /// but not a number, so casting them to int gives different results.
        /// </summary>
        DirectConnect = PS5
    }
}
