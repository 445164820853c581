/*
 * Declares the operations of a USB data manager, which parses reports read from the device, sends
 * raw bytes and reads or writes gamepad, screen and dongle settings. Handlers taking a raw read
 * buffer each deal with one kind of incoming report.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Common.Delegate;

namespace GameControllerService.DataManager
{
    public  interface IUsbDataManager
    {
        void ResolveUsbData(Byte[] readBuffer);
        Boolean SendByteArray(Byte[] data);
        void GetDeviceInfo();
        /// <summary>
        /// The report index is passed alongside the device info object.
        /// </summary>
        void UpdateOBTAROInfo(int reportIndex, OBTARODeviceInfo obtaroDeviceInfo);
        void HanderExtensionChipInfo(Byte[] readBuffer);
        void HanderScreenInfo(Byte[] readBuffer);
        void HanderScreenInfoSleepTime(Byte[] readBuffer);
        void HandleK1TriggerInfo(Byte[] readBuffer);
        void HandleStartWriteGamepadConfig();
        void HandleWriteGamepadConfigCBK(Byte[] readBuffer);
        void HandleGamepadConfigReadCB(Byte[] readBuffer);
        void HandleGamepadConfigId(byte[] readBuffer);
        void HandleDongleInfo(Byte[] readBuffer);
        void HandleGamePadInfo(Byte[] readBuffer);
        void ReadGamePadConfig(GamepadConfigReport gamepadConfigModel);
        /// <summary>
        /// Takes the configuration already split into a list of byte sequences, plus a callback
        /// object from the common delegate namespace.
        /// </summary>
        void WriteGamePadConfig(List<List<Byte>> list, IDelegateCallback writeConfigCallback);
        Boolean GetScreenInfo();
        Boolean ApplyScreenInfo(OBTARODeviceScreenInfo obtaroScreenInfo);
    }
}
