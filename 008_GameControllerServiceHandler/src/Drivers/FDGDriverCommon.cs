using GameController.ServiceHandler.Service;
using System;
using System.Runtime.InteropServices;

namespace GameController.ServiceHandler.Drivers
{
    /// <summary>
    /// 扳机与马达数据结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct XGIP_PS5_GETDATA_CB
    {
        /// <summary>
        /// GamePad 的指针
        /// </summary>
        public IntPtr GamePad;
        /// <summary>
        /// 左扳机数据
        /// </summary>
        public byte LTrigger;
        /// <summary>
        /// 右扳机数据
        /// </summary>
        public byte RTrigger;
        /// <summary>
        /// 左马达频率
        /// </summary>
        public byte LMotorSpeed;
        /// <summary>
        /// 右马达频率
        /// </summary>
        public byte RMotorSpeed;
        /// <summary>
        /// Field order and byte sizes fix the native layout under Sequential. Reordering or
        /// resizing a field changes the offsets the native side reads.
        /// </summary>
        public byte PulseDeg;
        public byte PulsePer;
    }

    /// <summary>
    /// PS5 回调数据项
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PPS5_CALLBACK_DATA_ITEM
    {
        /// <summary>
        /// 对应 GamePad 的指针
        /// </summary>
        public IntPtr pGamePad;
        /// <summary>
        /// 数据块
        /// </summary>
        public IntPtr pData;
        /// <summary>
        /// pData 数据块长度
        /// </summary>
        public Int32 Length;
    }
}

namespace GameController.ServiceHandler.Service
{
    /// <summary>
    /// USB 控制器与设备的关联
    /// </summary>
    public struct USBControllerDevice
    {
        /// <summary>
        /// The two strings hold the ends of one controller-to-device link: Antecedent is the
        /// controller side and Dependent the attached device.
        /// </summary>
        public string Antecedent;
        public string Dependent;
    }
}
