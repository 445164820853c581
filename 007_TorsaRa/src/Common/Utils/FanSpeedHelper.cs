/*
 * Maps fan settings of several device types between an rpm value within a numbered mode and the
 * numbers the UI shows. Those numbers are a level counted across all modes, a 1-based gear within
 * a mode, a flat slider index, and localized labels built from resource strings. Every lookup goes
 * through one static table in which each mode lists three rpm values, a base level and a default
 * rpm. Methods that check the device type with ContainsKey or TryGetValue fall back to fixed
 * values for an unlisted type. Those that index the table directly throw KeyNotFoundException for
 * it, and only GetFanSpeedModeByIndex catches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Middleware.Base;

namespace TorsaRa.Common.Utils;

public static class FanSpeedHelper
{
    /// <summary>
    /// Keyed by device type and then by mode number starting at 0. Base levels step by 3, one step
    /// per rpm value, so a device with four modes spans levels 1-12 and one with three modes spans
    /// 1-9. BS2ProIP is added in the static constructor as the same inner dictionary as BS2Pro.
    /// </summary>
    private static readonly Dictionary<TestBLEDeviceType, Dictionary<int, (int[] values, int baseLevel, int defaultValue)>> DEVICE_MODES =
        new()
        {
            {
                TestBLEDeviceType.DOUSHA,
                new Dictionary<int, (int[], int, int)>
                {
                    { 0, (new[] { 1300, 1600, 1900 }, 1, 1300) }, // 模式1
                    { 1, (new[] { 2100, 2400, 2700 }, 4, 2400) }, // 模式2
                    { 2, (new[] { 2800, 2900, 3000 }, 7, 3000) } // 模式3
                }
            },
            {
                TestBLEDeviceType.FLY_MICE, new Dictionary<int, (int[], int, int)>
                {
                    { 0, (new[] { 1300, 1600, 1900 }, 1, 1300) }, // 模式1
                    { 1, (new[] { 2100, 2400, 2700 }, 4, 2400) }, // 模式2
                    { 2, (new[] { 2800, 2900, 3000 }, 7, 3000) } // 模式3
                }
            },
            {
                TestBLEDeviceType.BS2, new Dictionary<int, (int[], int, int)>
                {
                    { 0, (new[] { 1300, 1700, 1900 }, 1, 1700) }, // 模式1
                    { 1, (new[] { 2100, 2400, 2700 }, 4, 2400) }, // 模式2
                    { 2, (new[] { 2800, 2900, 3000 }, 7, 3000) } // 模式3
                }
            },
            {
                TestBLEDeviceType.BS2Pro, new Dictionary<int, (int[], int, int)>
                {
                    { 0, (new[] { 1300, 1700, 1900 }, 1, 1700) }, // 模式1
                    { 1, (new[] { 2100, 2400, 2700 }, 4, 2400) }, // 模式2
                    { 2, (new[] { 2800, 3000, 3300 }, 7, 3000) }, // 模式3
                    { 3, (new[] { 3500, 3700, 4000 }, 10, 4000) } // 模式4
                }
            },
            {
                TestBLEDeviceType.JINDONG4,
                new Dictionary<int, (int[], int, int)>
                {
                    { 0, (new[] { 1300, 1600, 1900 }, 1, 1600) }, // 模式1
                    { 1, (new[] { 2100, 2400, 2700 }, 4, 2400) }, // 模式2
                    { 2, (new[] { 2800, 3000, 3300 }, 7, 3000) }, // 模式3
                    { 3, (new[] { 3500, 3700, 4000 }, 10, 4000) } // 模式4
                }
            }
        };

    // BS2ProIP is a BS2 Pro with an IP id (IntelligentThermalConfig gives both 1300-4000 rpm).
    static FanSpeedHelper() => DEVICE_MODES[TestBLEDeviceType.BS2ProIP] = DEVICE_MODES[TestBLEDeviceType.BS2Pro];

    /// <summary>
    /// mode 0 - 3
    /// index 滑条指针位置 0 - 2
    /// </summary>
    /// <param name="deviceType"></param>
    /// <param name="mode"></param>
    /// <param name="speed"></param>
    /// <returns></returns>
    public static int GetFanSpeedLevel(TestBLEDeviceType deviceType, int mode, int speed)
    {
        if (!DEVICE_MODES.ContainsKey(deviceType))
        {
            // An unlisted device type, or a mode missing for that device, gives level 1.
            return 1;
        }

        var modes = DEVICE_MODES[deviceType];
        if (!modes.ContainsKey(mode))
        {
            return 1;
        }

        var (values, baseLevel, defaultValue) = modes[mode];
        // The rpm must match an entry exactly; for BS2Pro in mode 2, 3300 gives index 2 and level
        // 7 + 2 = 9.
        var index = Array.IndexOf(values, speed);
        if (index == -1)
        {
            // An rpm not listed for the mode falls back to that mode's first level.
            return baseLevel;
        }

        return baseLevel + index;
    }

    /// <summary>
    /// Returns the 1-based gear (1-3) of an rpm within its mode, or 1 whenever the device, mode or
    /// rpm is not found; for example, mode 1 with 2700 gives 3.
    /// </summary>
    public static int GetFanSpeedLowMode(TestBLEDeviceType deviceType, int mode, int speed)
    {
        if (!DEVICE_MODES.ContainsKey(deviceType))
        {
            return 1;
        }

        var modes = DEVICE_MODES[deviceType];
        if (!modes.ContainsKey(mode))
        {
            return 1;
        }

        var (values, baseLevel, defaultValue) = modes[mode];
        var index = Array.IndexOf(values, speed);
        if (index == -1)
        {
            return 1;
        }

        return index + 1;
    }

    public static string GetFanSpeedLowModeStr(TestBLEDeviceType deviceType, int mode, int speed)
    {
        // A mode missing from the table still gets a label, with gear 1, and any mode number
        // outside 0-3 is named as the first mode.
        var lowMode = GetFanSpeedLowMode(deviceType, mode, speed);
        return mode switch
        {
            0 => Assets.Localization.Language.StrResources.radiator_run_mode_1 + lowMode + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            1 => Assets.Localization.Language.StrResources.radiator_run_mode_2 + lowMode + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            2 => Assets.Localization.Language.StrResources.radiator_run_mode_3 + lowMode + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            3 => Assets.Localization.Language.StrResources.radiator_run_mode_4 + lowMode + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            _ => Assets.Localization.Language.StrResources.radiator_run_mode_1 + lowMode + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear
        };
    }

    public static string GetFanSpeedStrByMode(TestBLEDeviceType deviceType, int mode, int level)
    {
        // The level arrives 0-based (the slider position 0-2) and is shown 1-based.
        level = level + 1;
        return mode switch
        {
            0 => Assets.Localization.Language.StrResources.radiator_run_mode_1 + level + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            1 => Assets.Localization.Language.StrResources.radiator_run_mode_2 + level + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            2 => Assets.Localization.Language.StrResources.radiator_run_mode_3 + level + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            3 => Assets.Localization.Language.StrResources.radiator_run_mode_4 + level + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            _ => Assets.Localization.Language.StrResources.radiator_run_mode_1 + level + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear
        };
    }

    public static int GetShowMode(int lowMode)
    {
        // Reduces a 0-based level counted across modes to its position inside its mode, because
        // every mode in the table holds three values; for example, 7 gives 1, the middle gear of
        // mode 2.
        return lowMode % 3;
    }

    public static string GetFanSpeedMode(int mode, int lowMode)
    {
        // Uses the same mode naming as above, with the gear taken as lowMode % 3 + 1, so lowMode 5
        // reads as gear 3.
        return mode switch
        {
            0 => Assets.Localization.Language.StrResources.radiator_run_mode_1 + " - " + ((lowMode % 3) + 1) + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            1 => Assets.Localization.Language.StrResources.radiator_run_mode_2 + " - " + ((lowMode % 3) + 1) + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            2 => Assets.Localization.Language.StrResources.radiator_run_mode_3 + " - " + ((lowMode % 3) + 1) + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            3 => Assets.Localization.Language.StrResources.radiator_run_mode_4 + " - " + ((lowMode % 3) + 1) + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear,
            _ => Assets.Localization.Language.StrResources.radiator_run_mode_1 + " - " + ((lowMode % 3) + 1) + Assets.Localization.Language.StrResources.MaxFanSpeed_Gear
        };
    }

    public static string GetFanSpeedApplyText(TestBLEDeviceType deviceType, int mode, int speed)
    {
        var modes = DEVICE_MODES[deviceType];
        if (!modes.ContainsKey(mode))
        {
            return string.Empty;
        }

        var (values, baseLevel, defaultValue) = modes[mode];
        // Only an exact match with the mode's default rpm counts as default, which selects the
        // BS_is wording over BS_apply; both texts then add the mode name and the default-level
        // text.
        var isDefault = speed == defaultValue;
        var modeStr = mode switch
        {
            0 => Assets.Localization.Language.StrResources.radiator_run_mode_1,
            1 => Assets.Localization.Language.StrResources.radiator_run_mode_2,
            2 => Assets.Localization.Language.StrResources.radiator_run_mode_3,
            3 => Assets.Localization.Language.StrResources.radiator_run_mode_4,
            _ => Assets.Localization.Language.StrResources.radiator_run_mode_1
        };
        if (isDefault)
        {
            return Assets.Localization.Language.StrResources.BS_is + modeStr + Assets.Localization.Language.StrResources.BS_mode + Assets.Localization.Language.StrResources.BS_default_level;
        }
        else
        {
            return Assets.Localization.Language.StrResources.BS_apply + modeStr + Assets.Localization.Language.StrResources.BS_mode + Assets.Localization.Language.StrResources.BS_default_level;
        }
    }

    public static int GetDefaultFanSpeed(TestBLEDeviceType deviceType, int mode)
    {
        var modes = DEVICE_MODES[deviceType];
        if (!modes.ContainsKey(mode))
        {
            // A mode missing from the device's table gives 0, which no table entry uses as an rpm.
            return 0;
        }

        var (values, baseLevel, defaultValue) = modes[mode];
        return defaultValue;
    }

    public static bool IsDefaultSpeed(TestBLEDeviceType deviceType, int mode, int speed)
    {
        var modes = DEVICE_MODES[deviceType];
        if (!modes.ContainsKey(mode))
        {
            return false;
        }

        var (values, baseLevel, defaultValue) = modes[mode];
        return speed == defaultValue;
    }

    /// <summary>
    /// 根据滑条索引获取风扇模式和转速
    /// </summary>
    /// <param name="deviceType">设备类型</param>
    /// <param name="index">滑条索引(0-10)</param>
    /// <returns>返回(mode, speed)元组</returns>
    public static (int mode, int speed) GetFanSpeedMode(TestBLEDeviceType deviceType, int index)
    {
        try
        {
            if (!DEVICE_MODES.TryGetValue(deviceType, out var modes))
            {
                return (0, 0);
            }

            // 将所有模式的值展平并排序
            var allSpeeds = new List<(int mode, int speed)>();
            // Modes are taken in ascending key order and each mode's rpm values in table order, so
            // slider index 0 is the lowest gear of mode 0; for BS2Pro, index 10 gives (3, 3700).
            // The list is rebuilt on every call.
            foreach (var modeEntry in modes.OrderBy(m => m.Key))
            {
                var modeNum = modeEntry.Key;
                var values = modeEntry.Value.values;
                for (var i = 0; i < values.Length; i++)
                {
                    allSpeeds.Add((modeNum, values[i]));
                }
            }

            // 根据索引返回对应的mode和speed
            if (index >= 0 && index < allSpeeds.Count)
            {
                return allSpeeds[index];
            }
        }
        catch (Exception)
        {
        }

        // An index outside the flattened list (0-8 or 0-11) gives (0, 0), and so does any
        // exception.
        return (0, 0);
    }

    public static (int mode, int speed) GetFanSpeedModeByIndex(TestBLEDeviceType deviceType, int mode, int index)
    {
        try
        {
            var modes = DEVICE_MODES[deviceType];
            if (!modes.ContainsKey(mode))
            {
                return (mode, 0);
            }

            var (values, baseLevel, defaultValue) = modes[mode];
            // The index must be 0-2; any other value throws IndexOutOfRangeException, which is
            // caught below, as an unlisted device type is, and the mode is returned with rpm 0.
            return (mode, values[index]);
        }
        catch (Exception)
        {
            return (mode, 0);
        }
    }
}
