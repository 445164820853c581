using LibCommon.Model.ProtocolModel;
using System.Dynamic;

namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 映射类型：
    /// 关闭映射
    /// 左摇杆映射
    /// 右摇杆映射
    /// 鼠标移动映射
    /// </summary>
    public enum MapTypeEnum : int
    {
        Close,
        LeftJoy,
        RightJoy,
        MouseMove,

        // Names used by the app for the same values.
        type_close = Close,
        type_left_stick = LeftJoy,
        type_right_stick = RightJoy,
        type_mouse = MouseMove,
    }
    /// <summary>
    /// 按键映射类型：手柄映射，键盘映射，鼠标映射，宏
    /// </summary>
    public enum KeyMapType
    {
        GamePad,        // 手柄映射
        Keyboard,       // 键盘映射
        Mouse,          // 鼠标映射
        Burst,          // 连发
        Virtual,        // 虚拟组合按键
        Macro,          // 宏
        KeyboardBurst,  //键盘连发
        MouseBurst,     //鼠标连发
        Joystick,       // 摇杆映射
        MouseControlJoystick,
        Menu,           // 菜单功能
        NewMacro,
        Simulator,
        LockKey,
        Forbid,
        GameAcceleratedKey,
        GLBBustKey,
        KbSingleClickBust,

        // The app's screens name the same values in several ways; these are aliases. MapType is
        // stored as a number, so new values above only go at the end.
        Normal = GamePad,
        Key = GamePad,
        key = GamePad,
        gamepad = GamePad,
        GAMEPAD_KEY = GamePad,
        KeyMap = Keyboard,
        KEY_AND_MOUSE_MAP = GamePad,
        KeyBinding = GamePad,
        NONE = GamePad,
        CANCEL_MAP = GamePad,
        KEYBOARD = Keyboard,
        keyboard = Keyboard,
        KeyBoard = Keyboard,
        KeyBorad = Keyboard,
        KB_MOUSE = Keyboard,
        KeyMou = Keyboard,
        KEY_MAP = Keyboard,
        MOUSE = Mouse,
        mouse = Mouse,
        MouseMap = Mouse,
        Turbo = Burst,
        brust = Burst,
        BurstMap = Burst,
        BurstKey = Burst,
        KeyBurst = Burst,
        RapidFire = Burst,
        BurstBox = Burst,
        MappingConnectTurbo = Burst,
        GLBBustCustomizeKey = Burst,
        GLBStepDownKey = Burst,
        Custom = Keyboard,
        Combination = Keyboard,
        KeyCombination = Virtual,
        GAMEPAD_COMBO = Virtual,
        KB_MOUSE_COMBO = Mouse,
        KeyMacro = Macro,
        macro = Macro,
        marxcode = Macro,
        MACRO_COMMAND = Macro,
        KB_MOUSE_MACRO = Macro,
        MACRO_KEY_MAP = Macro,
        MACRO_KEY_AND_MOUSE_MAP = Macro,
        KbBustCustomizeKey = Burst,
        KB_MOUSE_BRUST = Burst,
        Joy = Mouse,
        HOME = Menu,
        multimedia = Menu,
    }
    /// <summary>
    /// 按键的位置：前按键，面键
    /// </summary>
    public enum KeyPosTypeEnum
    {
        Front,
        Side,
        Ext,
        Fn,
        Virtual,

        // Names used by the app for the same values; back keys are listed as side keys there.
        FRONT = Front,
        Left_Right = Front,
        BACK = Side,
        EXT = Ext,
        Extension = Ext,
        EXT_KEY_POS = Ext,
        extend = Ext,
        Accessory = Ext,
        XBCustomized = Ext,
    }

    public enum KeyTabItemType
    {
        Key,
        Burst, 
        Macro, 
        Menu
    }

    /// <summary>
    /// 连发触发方式: the values of KeyBurstModel.TriggerType and KeyMappingBean.TurboType; 0 is no
    /// burst, 1 is burst while held.
    /// </summary>
    public static class KbBurstType
    {
        public const byte SingleClick = 0;
        public const byte HoldDown = 1;
    }
}
