using LibCommon.Services.Driver;
using LibCommon.Utils;

namespace LibCommon.Command
{
    /// <summary>
    /// Commands for a pad in DInput (dongle/Android) mode, written to its HID stream as 32-byte
    /// output reports with report id 0x05. The pad answers on report 0x04 and echoes the command
    /// byte in byte 15 (DInputDataManager.ResolveUsbData matches "05-&lt;byte 15&gt;"), so the
    /// commands it answers that way carry that byte right after the report id: EC device info,
    /// EB config read, E5 LED config read, 11 dongle version. The other commands carry the same
    /// A5 command packet as their XinputCommand twin after the report id.
    /// </summary>
    public class DongleCommand
    {
        public const byte ReportId = 0x05;
        public const int ReportLength = 32;

        public static byte[] Frame(params byte[] body)
        {
            var data = new byte[ReportLength];
            data[0] = ReportId;
            System.Array.Copy(body, 0, data, 1, System.Math.Min(body.Length, ReportLength - 1));
            return data;
        }

        public static byte[] getDeviceInfoInAndroid() => Frame(0xEC);
        public static byte[] getReadConfigCommand(int configId) => Frame(0xEB, (byte)configId);
        public static byte[] getReadLEDConfigCommand(int configId) => Frame(0xE5, (byte)configId);
        public static byte[] getDongleVersionCommand() => Frame(CommandDic.DongleInfo);

        public static byte[] getK1ExtensionChipInfo() => Frame(XinputCommand.getK1ExtInfo());
        public static byte[] getScreenStatusBarCmd() => Frame(XinputCommand.getK1Info(CommandDic.K1SubCmdScreenStatusBarInfo));
        public static byte[] getStatusBarSetCommand(byte status) => Frame(XinputCommand.setK1Info(CommandDic.K1SubCmdScreenStatusBarSet, status));
        public static byte[] getScreenSleepTimeCmd() => Frame(XinputCommand.getK1Info(CommandDic.K1SubCmdScreenSleepTimeInfo));
        public static byte[] getLedStandbyCommand(byte sleepTime) => Frame(XinputCommand.setK1Info(CommandDic.K1SubCmdScreenSleepTimeSet, sleepTime));
        public static byte[] getUUIDCommand() => Frame(XinputCommand.getSendData(CommandDic.UUID));
        public static byte[] getAllFuncSetConfigCmd() => Frame(XinputCommand.getSendData(CommandDic.SubFunc_PrefixId, CommandDic.SubFunc_MapConfigStatus));
        /// <summary>
        /// subFunc is the DInput pad's own setting number, given by the caller; for several
        /// settings it is one below the XInput number.
        /// </summary>
        public static byte[] GetSetFuncConfigCmd(byte subFunc, byte status) => Frame(XinputCommand.getSendData(CommandDic.SubFunc_PrefixId, subFunc, status));
        public static byte[] GetSetJoyAutoCorrectCmd(byte status) => GetSetFuncConfigCmd(CommandDic.SubFunc_JoyAutoCorrect, status);
        public static byte[] GetSetTriggerEliminateJitterCmd(byte status) => GetSetFuncConfigCmd(CommandDic.SubFunc_TriggerEliminateJitter, status);
        public static byte[] GetSwitchConfigCmd(byte status) => Frame(XinputCommand.getSendData(CommandDic.SwitchConfig, status));
        public static byte[] GetFlashSaveConfigCmd(byte[] cfgIdBytes) => Frame(XinputCommand.getSendData(CommandDic.SubFunc_PrefixId, CommandDic.SubFunc_SaveFlashConfig, cfgIdBytes));
        public static byte[] GetReadRandomInfoCmd(byte configId) => Frame(XinputCommand.getSendData(CommandDic.SubFunc_PrefixId, CommandDic.SubFunc_ReadRandomId, configId));
        public static byte[] GetK1TempAutoTrigger(byte triggerType, byte[] paramsArr) => Frame(XinputCommand.GetK1TempAutoTrigger(triggerType, paramsArr));
        public static byte[] GetSoftUpgradeCmd(byte mcuType) => Frame(XinputCommand.GetSoftUpgradeCmd(mcuType));
        public static byte[] SetDeviceIdIP(byte deviceId) => Frame(XinputCommand.getSwitchIPCommand(deviceId));
        public static byte[] getSwitchAndroid2XInput() => Frame(XinputCommand.getSendData(CommandDic.SwitchDinput, 0x00));
        public static byte[] SwitchXInput2Android() => Frame(XinputCommand.getSendData(CommandDic.SwitchDinput, 0x01));
        public static byte[] getSwitchOriginData(bool isListen) => Frame(isListen ? XinputCommand.getStopKeyMapCmd() : XinputCommand.getOpenKeyMapCmd());

        /// <summary>
        /// Motor test: strength of the left and right motor, 0 stops; the no-argument form runs
        /// both at half strength, the strong form at full strength.
        /// </summary>
        public static byte[] getTestMotorCommand(byte leftMotor, byte rightMotor) => Frame(XinputCommand.getSendData(CommandDic.MotorShock, leftMotor, rightMotor));
        public static byte[] getTestMotorCommand() => getTestMotorCommand(0x80, 0x80);
        public static byte[] getTestMotorCommandStrong() => getTestMotorCommand(0xFF, 0xFF);

        /// <summary>
        /// Trigger effect for the console-emulation path: the same K1 trigger packet as
        /// GetK1TempAutoTrigger, built from the profile count and five parameters.
        /// </summary>
        public static byte[] SetTriggerParams(byte mode, byte triggerType, byte profileCount, byte[] paramsConfig)
        {
            var paramsArr = new byte[6];
            paramsArr[0] = profileCount;
            System.Array.Copy(paramsConfig, 0, paramsArr, 1, System.Math.Min(5, paramsConfig.Length));
            return GetK1TempAutoTrigger(triggerType, paramsArr);
        }

        public static byte[] GetPS5ModeCommand(byte isOpen) => Frame(XinputCommand.getSendData(CommandDic.K1CmdID, CommandDic.K1SubCmdTriggerSet, isOpen));
        public static byte[] getSTDControl(bool isOpen) => Frame(XinputCommand.getSendData(CommandDic.IsUseKeyMap, isOpen ? (byte)2 : (byte)1));

        /// <summary>
        /// Asks the XInput filter driver whether it can write to a pad again after start; there is
        /// no packet for it, so nothing is sent.
        /// </summary>
        public static bool XInputRestart()
        {
            bool canWrite = XBoxFilter.canWrite();
            FLog.d("XInputRestart canWrite:" + canWrite);
            return canWrite;
        }
    }
}
