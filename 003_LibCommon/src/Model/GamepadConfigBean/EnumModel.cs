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
    }

    public enum KeyTabItemType
    {
        Key,
        Burst, 
        Macro, 
        Menu
    }
}
