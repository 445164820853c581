namespace LibCommon.Model
{
    /// <summary>
    /// These enums are implicitly numbered from 0; any value stored or sent as a number depends on
    /// member order, so new members belong at the end.
    /// </summary>
    public enum TriggerTypeEnum
    {
        Auto,
        Custom
    }
    public enum TriggerVibBindType
    {
        UnBund,
        Type1,
        Type2,
    }
    public enum OBTAROComPtoActionParams
    {
        All,
        Basic,
        KeyMap,
        Thumb,
        MotionSensor,
        Trigger,
        TriggerF3Test
    }
    /// <summary>
    /// Action ids for messages between parts of the tool; most requests have a matching ...CB reply
    /// member. The numbers come from position, so inserting a member renumbers everything after it.
    /// </summary>
    public enum OBTAROComPtoAction
    {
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

        GetGamepadInfo,
        GetGamepadInfoCB,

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
        GetGamepadMapConfig,
        GetGamepadMapConfigCB,

        //ip模式切换，设备切换
        ChangeIPDeviceID,

        ApplyDefault,

        JoystickTriggerCalibration,

        ApplyKeyboardMouse,

        BLEDeviceConnect,
        BLEDeviceUnConnect
    }

    /// <summary>
    /// unknow is 0, so an unset value reads as unknown.
    /// </summary>
    public enum OBTAROConncetType
    {
        unknow,
        wireless,
        wired
    }
    /// <summary>
    /// 自动触发映射模式
    /// </summary>
    public enum AutoTriggerMapMode
    {
        Lannomex,
        PS5
    }
}
