using GameController.ServiceHandler.Config;
using GameController.ServiceHandler.Drivers;
using GameController.ServiceHandler.Service;

namespace GameController.ServiceHandler.DataManager
{
    /// <summary>
    /// USB 模式的数据管理器
    /// </summary>
    public interface IUsbDataManager
    {
        /// <summary>
        /// 解析 USB 设备的传输事件
        /// </summary>
        /// <param name="readBuffer"></param>
        void ResolveUsbData(byte[] readBuffer);
        /// <summary>
        /// 发送数据给 USB 设备
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool SendByteArray(byte[] data);

        /// <summary>
        /// 获取设备固件信息
        /// </summary>
        void GetDeviceInfo();

        /// <summary>
        /// reportIndex selects which report the given device info is written into.
        /// </summary>
        void UpdateFDGInfo(int reportIndex, LibCommon.Model.FDGDeviceInfo fdgDeviceInfo);

        /// <summary>
        /// The Hander* methods each handle one response type taken from the raw read buffer.
        /// </summary>
        void HanderExtensionChipInfo(byte[] readBuffer);

        void HanderScreenInfo(byte[] readBuffer);

        void HanderScreenInfoSleepTime(byte[] readBuffer);

        /// <summary>
        /// K1 触发器数据
        /// </summary>
        void HandleK1TriggerInfo(byte[] readBuffer);

        /// <summary>
        /// 开始写入手柄配置到设备
        /// </summary>
        void HandleStartWriteGamepadConfig();

        /// <summary>
        /// 配置写入固件完成 CallBack
        /// </summary>
        void HandleWriteGamepadConfigCBK(byte[] readBuffer);
        /// <summary>
        /// 配置读固件完成 CallBack
        /// </summary>
        void HandleGamepadConfigReadCB(byte[] readBuffer);
        /// <summary>
        /// Handles the reply that carries the active config ID. It pairs with ReadGamePadConfig
        /// called with isOnlyReadCFGID set.
        /// </summary>
        void HandleGamepadConfigId(byte[] readBuffer);
        /// <summary>
        /// dongle 信息
        /// </summary>
        void HandleDongleInfo(byte[] readBuffer);
        /// <summary>
        /// GamePad固件信息
        /// </summary>
        void HandleGamePadInfo(byte[] readBuffer);

        /// <summary>
        /// 请求读取手柄信息
        /// </summary>
        void ReadGamePadConfig(LibCommon.Model.ProtocolModel.GamepadConfigReport gamepadConfigModel, bool isOnlyReadCFGID);

        /// <summary>
        /// 下发手柄配置数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="writeConfigCallback"></param>
        /// <param name="isFlash"></param>
        void WriteGamePadConfig(System.Collections.Generic.List<System.Collections.Generic.List<byte>> list, LibCommon.Common.Delegate.IDelegateCallback writeConfigCallback, bool isFlash);

        /// <summary>
        /// 读取屏幕信息
        /// </summary>
        bool GetScreenInfo();

        /// <summary>
        /// 写入屏幕信息
        /// </summary>
        bool ApplyScreenInfo(LibCommon.Model.FDGDeviceScreenInfo fdgScreenInfo);
    }
}
