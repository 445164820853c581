/*
 * Answers capability questions about a gamepad from its numeric device id and, for some features,
 * its firmware, dongle and auxiliary-chip version strings. There are two kinds of rule. One is
 * fixed id lists held in public static int arrays. The other is per-id minimum firmware versions
 * kept in dictionaries under Config.GameHandleListDic, compared with CompareVersion. Many checks
 * are FDGDeviceInfo extensions that return false for a null info, while overloads taking a
 * separate byte deviceId test the id first and read the info only for listed ids.
 * UpdageGamepadConfigInfo combines IsSupportNewProtol and GetProtolVersion to write PackageLength
 * and ConfigVersion back onto the info object.
 */
using System;
using System.Linq;
using LibCommon.Config;
using LibCommon.Model;

namespace LibCommon.Utils
{
    public static class GamePadVersionUtils
    {
        public static string MinK1FmSoftwareUpgrade = "6.4.3.1";
        public static string MinK1DongleFmSoftwareUpgrade = "1.0.2.0";
        public static string MinK1MotionDeadZone = "6.4.3.4";
        public static string MinK1JoystickMacro = "6.4.3.9";

        /// <summary>
        /// Compares two versions part by part as numbers, so 6.4.10.0 is newer than 6.4.4.4. A
        /// missing part counts as 0, a part that is no number is compared as text, and a null
        /// version is older than any other.
        /// </summary>
        public static int CompareVersion(string a, string b)
        {
            // string.CompareOrdinal ranks null below any string and treats two nulls as equal. So
            // CompareVersion(null, "1.0") is negative and CompareVersion(null, null) is 0, and a
            // ">= 0" check here fails for a null version unless its threshold is also null.
            if (a == null || b == null) return string.CompareOrdinal(a, b);
            var x = a.Split('.');
            var y = b.Split('.');
            for (var i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                var p = i < x.Length ? x[i] : "0";
                var q = i < y.Length ? y[i] : "0";
                // The numeric comparison needs both parts to parse; if either fails, both are
                // compared as ordinal text. So "3b" against "3" is positive, and a part too large
                // for int, such as "10000000000", falls back to text and sorts below "9".
                var c = int.TryParse(p, out var m) && int.TryParse(q, out var n) ? m.CompareTo(n) : string.CompareOrdinal(p, q);
                if (c != 0) return c;
            }
            return 0;
        }

        /// <summary>
        /// Membership tests use LINQ Contains on int[], so a byte deviceId argument is widened to
        /// int. Lists overlap freely, and each predicate consults only its own list. For example,
        /// 28 is in LedSerial, SupportBursts, FuncSupportSerial, NewProtocolSerial, F3Serial and
        /// SISerial. The arrays are public and writable, so changing an element changes every
        /// predicate that reads that array.
        /// </summary>
        public static int[] LedSerial = new int[] { 28, 80, 81, 88, 24, 29, 26, 84, 86, 87, 92, 93, 85, 91, 105, 103, 104};
        public static int[] LcdSerial = new int[] { 24, 29, 26, 84, 86, 87, 92, 102, 103, 104};
        public static int[] GlbSpecialSupportBursts = new int[] { 82, 83, 89, 90 };
        public static int[] SupportBursts = new int[] { 28, 80, 81, 88, 82, 83, 90, 89, 84, 86, 87, 92, 93, 102, 85, 91, 105, 95, 97,100, 98, 99, 103, 104, 132}; //mapping support
        public static int[] FuncSupportSerial = new int[] { 28, 80, 81, 88, 24, 26, 29, 82, 83, 90, 89, 84, 86, 87, 92, 93, 102, 85, 91, 105, 95, 97, 100, 98, 99, 103, 104, 101, 132 }; //pad config support
        public static int[] NewProtocolSerial = new int[] { 28, 80, 81, 88, 84, 86, 87, 92 }; //new led protocol support
        public static int[] K1Serial = new int[] { 24, 29, 26 };
        public static int[] K2Serial = new int[] { 84, 86, 87, 93, 92, 102, 103, 104};
        public static int[] F3Serial = new int[] { 28, 80, 81, 88 };
        /// <summary>
        /// F3PSerial is F3Serial without 28, so every id that passes IsF3PSerial also passes
        /// IsF3Serial.
        /// </summary>
        public static int[] F3PSerial = new int[] { 80,81,88};
        public static int[] F4Serial = new int[] { 85, 91 ,105};
        public static int[] SISerial = new int[] { 22, 28, 80, 81, 88,84, 86, 87, 92 ,102, 85, 91, 105, 103, 104 };
        /// <summary>
        /// Holds exactly the ids of FP1Serial, FP2Serial, FP3Serial and FP4Serial together.
        /// </summary>
        public static int[] FPSerial = new int[] { 25,27,30, 82, 83, 90, 89, 95, 97,100, 98, 99,132 };
        public static int[] FP1Serial = new int[] { 25, 27, 30 };
        public static int[] FP2Serial = new int[] { 82, 83, 89, 90  };
        public static int[] FP3Serial = new int[] { 95, 97, 100,99, 98 };

        public static int[] FP4Serial = new int[] { 132};
        /// <summary>
        /// Id 27 is both here and in FP1Serial, so it makes both IsNoMotionSet and
        /// IsUnSupportMotionSet true, while 25 and 30 make only IsUnSupportMotionSet true.
        /// </summary>
        public static int[] NoMotionSerial = new int[] { 27 };
        public static int[] TriggerVib = new int[] { 80, 81, 88, 85, 91, 105 };
        public static int[] IdsSetSerial = new int[] { 25, 30,24, 26 };
        public static int[] ShowSwitchConfigButtonSerial = new int[] { 25, 30,27,24,26,29 };

        public static bool IsShowSwitchConfigButton(byte deviceId)
        {
            return ShowSwitchConfigButtonSerial.Contains(deviceId);
        }
        /// <summary>
        /// The IsK1Serial overloads resolve by argument type: a byte picks this one, an int picks
        /// the int overload, and an FDGDeviceInfo picks the null-guarded extension. All three test
        /// the same K1Serial array.
        /// </summary>
        public static bool IsK1Serial(byte deviceId)
        {
            return K1Serial.Contains(deviceId);
        }
        public static bool IsK1Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            return K1Serial.Contains(obtaroInfo.DeviceId);
        }
        public static bool IsK2Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (K2Serial.Contains(obtaroInfo.DeviceId)) return true;
            return false;
        }
        public static bool IsF4Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (F4Serial.Contains(obtaroInfo.DeviceId)) return true;
            return false;
        }
        /// <summary>
        /// IsK2EVA, IsK2STN, IsK2ACC, IsK2GS and IsK2SRS each match one fixed id (86, 87, 92, 103,
        /// 104), all of which are in K2Serial, so any of them being true implies IsK2Serial is
        /// true; likewise IsF4ACC matches 91, an F4Serial id.
        /// </summary>
        public static bool IsK2EVA(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (86 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsK2STN(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (87 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsK2ACC(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (92 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsK2GS(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (103 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsK2SRS(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (104 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsF4ACC(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (91 == obtaroInfo.DeviceId) return true;
            return false;
        }
        public static bool IsK2NewMotionData(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // The dictionary test comes first, but its failure does not end the method. A listed
            // id below its firmware threshold still gets true if it is in F4Serial, and F4 ids
            // need no firmware check, so an F4 info with a null firmware version returns true.
            if (Config.GameHandleListDic.K2MotionNewData.ContainsKey(deviceId) && CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.K2MotionNewData[deviceId]) >= 0)
                return true;
            if (IsF4Serial(obtaroInfo)) return true;
            return false;

        }
        public static bool IsIdsSetSerial(byte deviceId)
        {
            return IdsSetSerial.Contains(deviceId);
        }
        public static bool IsK1Serial(int deviceId)
        {
            if(K1Serial.Contains(deviceId)) return true;
            return false;
        }
        public static bool IsSupportTrigger(this FDGDeviceInfo obtaroInfo)
        {
            // Null is handled inside both helpers, so a null info returns false without a guard
            // here. IsNeedGetExtChipInfo below applies the identical K1-or-K2 test.
            if (IsK2Serial(obtaroInfo) || IsK1Serial(obtaroInfo))
                return true;
            return false;
        }
        public static bool IsNeedGetExtChipInfo(this FDGDeviceInfo obtaroInfo)
        {
            if (IsK2Serial(obtaroInfo) || IsK1Serial(obtaroInfo))
                return true;
            return false;
        }
        public static bool IsSupportAutoTrigger(int deviceId)
        {
            if (K1Serial.Contains(deviceId) || K2Serial.Contains(deviceId))
                return true;
            return false;
        }
        /// <summary>
        /// Reads FirmwareVersion only for listed pads, so obtaroInfo may be null when deviceId is
        /// unlisted. The same pattern applies to the other lookups that take both arguments.
        /// </summary>
        public static bool IsUnSupportSwitchMotionSensSet(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            if (!Config.GameHandleListDic.UnSupportSwitchModeMotionSensSetGPList.ContainsKey(deviceId))
                return false;
            return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.UnSupportSwitchModeMotionSensSetGPList[deviceId]) >= 0;
        }
        public static string getUnSupportSwitchMotionSensVersion(byte deviceId)
        {
            string version;
            // Returns an empty string for an unlisted id; a listed id yields its stored threshold
            // as is.
            if (!Config.GameHandleListDic.UnSupportSwitchModeMotionSensSetGPList.TryGetValue(deviceId, out version))
                return "";
            return version;
        }
        public static bool IsLinearTriggerSupport(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            if (!Config.GameHandleListDic.LinearTriggerSupportGPList.ContainsKey(deviceId))
                return false;
            return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.LinearTriggerSupportGPList[deviceId]) >= 0;
        }

        //手柄显示ID卡
        public static bool IsSupportSI(byte deviceId)
        {
            return SISerial.Contains(deviceId);
        }

        //手柄显示ID卡
        public static bool IsSupportSI(this FDGDeviceInfo obtaroInfo)
        {
            // Unlike the other info overloads, this one has no null check, so obtaroInfo must
            // not be null.
            return SISerial.Contains(obtaroInfo.DeviceId);
        }
        /// <summary>
        /// Same K1-or-K2 rule as IsSupportAutoTrigger, which takes an int, and as the info overload
        /// of IsSupportTrigger.
        /// </summary>
        public static bool IsSupportTrigger(byte deviceId)
        {
            return K1Serial.Contains(deviceId) || K2Serial.Contains(deviceId);
        }
        public static bool IsSupportFmSoftwareUpgrade(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            // FmSoftwareUpgradeSupportGPList is also read by IsSupportDongleFmSoftwareUpgrade,
            // which adds a dongle version test on top of this same firmware test.
            if (!Config.GameHandleListDic.FmSoftwareUpgradeSupportGPList.ContainsKey(deviceId))
                return false;
            return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.FmSoftwareUpgradeSupportGPList[deviceId]) >= 0;
        }
        public static bool IsSupportDongleFmSoftwareUpgrade(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            return Config.GameHandleListDic.FmSoftwareUpgradeSupportGPList.ContainsKey(deviceId) && CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.FmSoftwareUpgradeSupportGPList[deviceId]) >= 0 && (CompareVersion(obtaroInfo.DongleVersion, MinK1DongleFmSoftwareUpgrade) >= 0);
        }
        /// <summary>
        /// The firmware must be at or above MinK1MotionDeadZone, compared as versions, and only K1
        /// ids qualify.
        /// </summary>
        public static bool IsSupportMotionDeadZone(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            // Because && short-circuits, obtaroInfo is read only for K1 ids, so a null info is
            // tolerated when deviceId is not 24, 26 or 29.
            return IsK1Serial(deviceId) && CompareVersion(obtaroInfo.FirmwareVersion, MinK1MotionDeadZone) >= 0;
        }
        public static bool IsUnSupportMotionSet(byte deviceId)
        {
            return FP1Serial.Contains(deviceId);
        }
       

        public static bool IsNoMotionSet(byte deviceId)
        {
            return NoMotionSerial.Contains(deviceId);
        }
        /// <summary>
        /// Reads DeviceId directly, so obtaroInfo must not be null.
        /// </summary>
        public static bool IsSupportJoystickMacro(this FDGDeviceInfo obtaroInfo)
        {
            return Config.GameHandleListDic.JoystickMacroSupportGPList.ContainsKey(obtaroInfo.DeviceId) &&
                   CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.JoystickMacroSupportGPList[obtaroInfo.DeviceId]) >= 0;
        }
        public static bool IsSupportMacroSelf(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            if (!Config.GameHandleListDic.MacroSelfKeySupportGPList.ContainsKey(deviceId))
                return false;
            return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.MacroSelfKeySupportGPList[deviceId]) >= 0;
        }
        public static bool IsSupportSwitchFourConfig(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            if (!Config.GameHandleListDic.SwitchFourConfigSupport.ContainsKey(deviceId))
                return false;
            return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.SwitchFourConfigSupport[deviceId]) >= 0;
        }

        /// <summary>
        /// Returns 0, 1 or 2 rather than a bool: 1 and 2 are the two mismatched firmware and
        /// auxiliary-chip pairings below, and 0 covers everything else, including every non-K1 id.
        /// </summary>
        public static int IsNeedUpgradeTriggerMCU(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            // FirmwareVersion is read before the K1 test, so obtaroInfo must be non-null even for
            // non-K1 ids.
            string fmVersion = obtaroInfo.FirmwareVersion;
            if (!IsK1Serial(deviceId)) return 0;

            string extCpuVer = obtaroInfo.ExtChipInfo.ExtCpuVerion;
            if (CompareVersion(fmVersion, "6.4.4.5") >= 0 && CompareVersion(extCpuVer, "2.1.3") <= 0)
                return 1;
            else if (CompareVersion(fmVersion, "6.4.4.4") <= 0 && CompareVersion(extCpuVer, "2.1.4") >= 0)
                return 2;
            return 0;
        }

        /// <summary>
        /// Both the firmware and the auxiliary chip must be strictly newer than the limits. A
        /// missing ExtChipInfo yields a null chip version, which CompareVersion ranks below any
        /// version, so the result is false.
        /// </summary>
        public static bool IsSupportTriggerVibration(this FDGDeviceInfo obtaroInfo)
        {
            // Both properties are read before the id check, so obtaroInfo must be non-null for any
            // device.
            string fmVersion = obtaroInfo.FirmwareVersion;
            string extCpuVer = obtaroInfo.ExtChipInfo?.ExtCpuVerion;

            //只有K1Ultimate支持
            if (!IsK1Serial(obtaroInfo.DeviceId)) return false;

            //暂时使用这种方式识别固件版本是否支持
            return CompareVersion(fmVersion, "6.4.4.4") > 0 && CompareVersion(extCpuVer, "2.1.3") > 0;
        }

        public static bool IsSupportNewProtol(this FDGDeviceInfo obtaroInfo, byte deviceId)
        {
            string fmVersion = obtaroInfo.FirmwareVersion;

            return IsK1Serial(deviceId) && CompareVersion(fmVersion, "6.4.4.4") > 0;
        }


        public static bool IsSupportNewProtol(this FDGDeviceInfo obtaroInfo)
        {
            string fmVersion = obtaroInfo.FirmwareVersion;
            int deviceId = obtaroInfo.DeviceId;

            if (IsK1Serial(deviceId))
            {
                if (CompareVersion(fmVersion, "6.4.4.4") <= 0)
                {
                    return false;
                }
                return true;
            }

            if (F3Serial.Contains(deviceId)) return true;
            if (K2Serial.Contains(deviceId)) return true;
            if (F4Serial.Contains(deviceId)) return true;
            if (FP3Serial.Contains(deviceId)) return true;
            if (FP4Serial.Contains(deviceId)) return true;
            return false;
        }

        public static int GetProtolVersion(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return -1;
            int deviceId = obtaroInfo.DeviceId;
            string fmVersion = obtaroInfo.FirmwareVersion;
            // The only results are 3, for an id listed in ProtocalVersionList whose firmware
            // reaches its threshold, and -1 otherwise, including for null. So the > 0 test in
            // UpdageGamepadConfigInfo is true only for 3.
            if (Config.GameHandleListDic.ProtocalVersionList.ContainsKey(deviceId) && CompareVersion(fmVersion, Config.GameHandleListDic.ProtocalVersionList[deviceId]) >= 0)
                return 3;

            return -1;
        }


        /// <summary>
        /// Returns 0, 1 or 2. A null info, an unlisted id, or a null or empty dongle or firmware
        /// version gives 0 before any comparison is made.
        /// </summary>
        public static int IsNeedFmForceUpgrade(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return 0;
            int deviceId = obtaroInfo.DeviceId;
            if (!Config.GameHandleListDic.FmForceUpgradeGPList.ContainsKey(deviceId))
                return 0;
            string dongleVersion = obtaroInfo.DongleVersion;
            string fmVersion = obtaroInfo.FirmwareVersion;
            if (string.IsNullOrEmpty(dongleVersion) || string.IsNullOrEmpty(fmVersion))
                return 0;
            if (CompareVersion(dongleVersion, "1.0.2.0") >= 0 && CompareVersion(fmVersion, Config.GameHandleListDic.FmForceUpgradeGPList[deviceId]) < 0)
                return 1;
            if (obtaroInfo.ConnectType == FDGConncetType.wireless && CompareVersion(dongleVersion, "1.0.2.0") < 0 && CompareVersion(fmVersion, Config.GameHandleListDic.FmForceUpgradeGPList[deviceId]) >= 0)
                return 2;
            return 0;
        }
        public static bool IsSupportNewAdaptTriggerGPList(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (Config.GameHandleListDic.SupportNewAdaptTriggerGPList.ContainsKey(deviceId))
            {
                // A null firmware version ranks below any version, so the result is false. The
                // same holds in the other checks.
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.SupportNewAdaptTriggerGPList[deviceId]) >= 0;
            }

            return false;
        }

        public static bool IsSupportKbMou(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // Same gate as IsSupportNewAdaptTriggerGPList: the id must be a key in
            // KbMoSupportSupport, and then its firmware must reach the stored value.
            if (Config.GameHandleListDic.KbMoSupportSupport.ContainsKey(deviceId))
            {
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.KbMoSupportSupport[deviceId]) >= 0;
            }

            return false;
        }

        public static bool IsFP1Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (FP1Serial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsFP1Serial(int deviceId)
        {
            if (FP1Serial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsFP2Serial(int deviceId)
        {
            if (FP2Serial.Contains(deviceId)) return true;
            return false;
        }
        public static bool IsSupportLocalMapConfig(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if(Config.GameHandleListDic.LocalMapList.ContainsKey(deviceId))
            {
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.LocalMapList[deviceId]) >= 0;
            }

            return false;
        }
       

        public static bool IsFP3Serial(int deviceId)
        {
            if (FP3Serial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsFP3Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (FP3Serial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsFP4Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (FP4Serial.Contains(deviceId)) return true;
            return false;
        }

        /// <summary>
        /// Membership comes from FP1Serial and FP2Serial only; the FPSerial array is not read, so
        /// an FP3 id such as 95 or the FP4 id 132 gives false here.
        /// </summary>
        public static bool IsFPSerial(int deviceId)
        {
            if (IsFP1Serial(deviceId) || IsFP2Serial(deviceId)) return true;
            return false;
        }

        public static bool IsFPSerial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (IsFP1Serial(deviceId) || IsFP2Serial(deviceId)) return true;
            return false;
        }
        public static bool IsF3Serial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (F3Serial.Contains(deviceId)) return true;
            return false;
        }
        public static bool IsF3Serial(int _deviceId)
        {
            int deviceId = _deviceId;
            if (F3Serial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsF3PSerial(int _deviceId)
        {
            int deviceId = _deviceId;
            if (F3PSerial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsF3PSerial(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (F3PSerial.Contains(deviceId)) return true;
            return false;
        }


        public static bool IsM1(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (obtaroInfo.DeviceId == 101) return true;
            return false;
        }

        public static bool IsSupportLossCount(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // Id 102 is also in K2Serial, so this early return is what excludes it; without it the
            // K2Serial test below would return true for 102.
            if (obtaroInfo.DeviceId == 102) return false;
            if (F3Serial.Contains(deviceId) || K2Serial.Contains(deviceId) || F4Serial.Contains(deviceId)||FP3Serial.Contains(deviceId) || FP4Serial.Contains(deviceId))
                return true;
            return false;
        }

        public static bool IsSupportNewLedConfig(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // The result is the union of the F3Serial, K2Serial, F4Serial and NewProtocolSerial
            // ids, with no firmware check. The helpers repeat the null guard.
            if (IsF3Serial(obtaroInfo)||IsK2Serial(obtaroInfo)||IsF4Serial(obtaroInfo))
            {
                return true;
            }
            if (NewProtocolSerial.Contains(deviceId))
            {
                return true;
            }
            return false;
        }

        public static bool IsBurstSupport(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (SupportBursts.Contains(deviceId)) return true;
            return false;
        }


        /// <summary>
        /// IsWELTAREX and IsSupportWeltarexFunc both test id 102 alone and give the same answer for
        /// every input.
        /// </summary>
        public static bool IsWELTAREX(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (obtaroInfo.DeviceId == 102) return true;
            return false;
        }

        public static bool IsGlbBurstSupport(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // The ids here, 82, 83, 89 and 90, are exactly the FP2Serial ids and are all in
            // SupportBursts too, so a true result here implies IsBurstSupport is true.
            if (GlbSpecialSupportBursts.Contains(deviceId)) return true;
            return false;
        }
        public static bool IsNewBurstFunc(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (Config.GameHandleListDic.NewBrustFuncList.ContainsKey(deviceId))
            {
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.NewBrustFuncList[deviceId]) >= 0;
            }

            return false;
        }
        public static bool IsFuncSupport(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (FuncSupportSerial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsSupportLedFunc(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (LedSerial.Contains(deviceId)) return true;
            return false;
        }
        public static bool IsSupportV31Config(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // True for F4 ids, id 102, FP3 ids and the FP4 id 132, with no firmware check.
            if (F4Serial.Contains(deviceId)|| IsWELTAREX(obtaroInfo) ||IsFP3Serial(obtaroInfo)|| IsFP4Serial(obtaroInfo)) return true;
            return false;
        }
        public static bool IsSupportLcdFunc(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (LcdSerial.Contains(deviceId)) return true;
            return false;
        }

        public static bool IsSupportWeltarexFunc(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            if (obtaroInfo.DeviceId == 102) return true;
            return false;
        }
        public static bool IsShowBurstBox(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // K2Serial includes 102, so unlike IsSupportLossCount this returns true for that id.
            if (F3Serial.Contains(deviceId) || K2Serial.Contains(deviceId))
                return true;
            return false;
        }

        public static bool IsTriggerVib(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // TriggerVib is the F3PSerial ids plus the F4Serial ids and needs no version.
            // IsSupportTriggerVibration is the check that gates K1 ids on firmware and chip
            // versions.
            if (TriggerVib.Contains(deviceId))
                return true;
            return false;
        }


        /// <summary>
        /// Derives PackageLength and ConfigVersion from DeviceId and FirmwareVersion, so call it
        /// after both are set and again if they change. It has no null guard, because its first
        /// call is the unguarded IsSupportNewProtol overload.
        /// </summary>
        public static void UpdageGamepadConfigInfo(this FDGDeviceInfo obtaroInfo)
        {
            if (GamePadVersionUtils.IsSupportNewProtol(obtaroInfo))
            {
                if (GamePadVersionUtils.IsK1Serial(obtaroInfo))
                {
                    obtaroInfo.PackageLength = Constant.PackLengthV1New;
                    obtaroInfo.ConfigVersion = 1;//新协议，但是k1没有新配置功能
                }
                else
                {
                    obtaroInfo.PackageLength = Constant.PackLengthNew;
                    obtaroInfo.ConfigVersion = 2;
                }

                int protolVersion = GamePadVersionUtils.GetProtolVersion(obtaroInfo);
                if (protolVersion > 0)
                {
                    obtaroInfo.ConfigVersion = protolVersion;
                    obtaroInfo.PackageLength = Constant.PackLengthNewV3;
                }
            }
            else
            {
                obtaroInfo.PackageLength = Constant.PackLength;
                obtaroInfo.ConfigVersion = 1;
            }
        }

        public static bool IsSupport6TriggerMode(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;

            if (Config.GameHandleListDic.Trigger6ModeGPList.ContainsKey(deviceId))
            {
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.Trigger6ModeGPList[deviceId]) >= 0;
            }
            return false;
        }

        public static bool IsSupportFlashAndConfigVersion(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;

            if (Config.GameHandleListDic.FlashConfigVersionGPList.ContainsKey(deviceId))
            {
                return CompareVersion(obtaroInfo.FirmwareVersion, Config.GameHandleListDic.FlashConfigVersionGPList[deviceId]) >= 0;
            }
            return false;
        }
        public static bool IsShowDialogWhenConfigConflict(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            if (K2Serial.Contains(deviceId))
                return true;
            return false;
        }
        public static bool IsSupportMotion(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            // True for every non-null info except id 101, the id IsM1 matches. NoMotionSerial and
            // FP1Serial are not consulted, so id 27 gets true here.
            if (obtaroInfo.DeviceId == 101) return false;
            return true;
        }

        public static bool IsSupportShowJoyExt(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // This rule excludes rather than includes. Any non-null info passes unless its id is
            // 102 or in FP3Serial or FP4Serial, so ids found in no array also return true.
            if (deviceId == 102 || FP3Serial.Contains(deviceId) || FP4Serial.Contains(deviceId)) return false;
            return true;
        }

        public static bool IsSupportSwitchFmUpgrade(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            // Only id 105 qualifies, which is one of the F4Serial ids.
            if (obtaroInfo.DeviceId == 105) return true;
            return false;
        }

        public static bool IsSupportFastChangeConfig(this FDGDeviceInfo obtaroInfo)
        {
            if (obtaroInfo == null) return false;
            int deviceId = obtaroInfo.DeviceId;
            // IsSupport6TriggerMode is tested first and is version-gated. The fixed-list tests
            // then admit F3, F4, FP3 and FP4 ids and id 101 whatever their firmware.
            if (IsSupport6TriggerMode(obtaroInfo) ||F3Serial.Contains(deviceId) || F4Serial.Contains(deviceId)||FP3Serial.Contains(deviceId) || FP4Serial.Contains(deviceId) || IsM1(obtaroInfo))
                return true;
            return false;
        }
    }
}
