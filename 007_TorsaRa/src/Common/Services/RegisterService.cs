/*
 * Checks the registry for the Xbox filter driver service: it opens the services key under HKLM,
 * finds a subkey with exactly the given name and accepts it only when that subkey's ImagePath
 * equals one fixed driver path.
 */
using Microsoft.Win32;
using System.Windows;
using LibCommon.Services.Driver;

namespace TorsaRa.Common.Services;

public class RegisterService
{
    
    public static readonly string XboxDriverPrefix = @"\SYSTEM\CurrentControlSet\Services";
    public static readonly string XobDriverKey = @"Xbox360Filter64.sys";

    /// <summary>
    /// Opens the services key with write access. A missing services key, no subkey with exactly
    /// that name, or any other ImagePath value all give false.
    /// </summary>
    public static bool IsRegistryKeyExist(string registryPath, string registryKey)
    {
        var registry = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services", true);
        if (registry == null)
            return false;

        var registRyKeys = registry.GetSubKeyNames();

        foreach (string regKey in registRyKeys)
        {
            if (regKey == registryKey)
            {
                var key = registry.OpenSubKey(regKey);
                var value = key.GetValue("ImagePath")?.ToString();
                key.Close();
                if (value == "\\??\\C:\\Windows\\System32\\drivers\\Xbox360Filter64.sys")
                    return true;
                return false;
            }
        }

        registry.Close();

        return false;
    }

    /*
     * 检测是否成功安装了xbox驱动驱动
     */
    public static bool IsSuccessXboxDriver()
    {
        // The registry check alone decides the value that is logged and returned.
        bool isSuccess = IsRegistryKeyExist(RegisterService.XboxDriverPrefix, RegisterService.XobDriverKey);
        
        XBoxFilter.canWrite();
        LibCommon.Utils.FLog.d("isSuccess:"+isSuccess);
        return isSuccess;
    }

    public static bool CheckXboxDriver()
    {
        bool isSuccess = IsRegistryKeyExist(RegisterService.XboxDriverPrefix, RegisterService.XobDriverKey);
        return false;
    }
}
