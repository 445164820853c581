/*
 * Decides whether a game mod still has to be downloaded for a game entry, and shows an error on
 * the main window when the entry cannot go on.
 */
using BELTAZO;
using TorsaRa.Common.DataManager;
using TorsaRa.ViewModels;
using LibCommon.Utils;
using System;
using LibCommon.Model;

namespace TorsaRa.Common.Utils
{
    class ModUtils
    {
        /// <summary>
        /// Returns true only when the entry is not a vibration entry, asks for a mod, and
        /// BELTAZO.GameUtils finds no mod at the version folder. A null entry gives false, and so
        /// does a vibration entry, after an error when the selected device lacks trigger vibration
        /// support.
        /// </summary>
        public static bool IsNeedDownloadMod(GameListTriggerModel ModInfo)
        {
            if (ModInfo != null)
            {
                //手柄为真扳机
                if (ModInfo.IsVibration == 1)
                {
                    if (!GamePadVersionUtils.IsSupportTriggerVibration(UniqueData.SelFDGDeviceInfo))
                    {
                        MainWindowViewModel.GetInstance().ShowError("请将手柄和扳机固件升级到最新版", 2000);
                    }
                    return false;
                }
                else
                {
                    //游戏mod文件安装
                    if (ModInfo.IsNeedDownMod == 1)
                    {
                        if (ModInfo.GamePath == "" && ModInfo.ModStartType == 0)
                        {
                            MainWindowViewModel.GetInstance().ShowError("未检测到游戏安装目录，请手动选择", 2000);
                            return false;
                        }

                        string gamePath = ModInfo.GamePath;

                        // ModStartType 1 looks under the application base directory and so passes
                        // even with an empty GamePath; GamePath "D:\Game" and VersionName "v2"
                        // give "D:\Game\v2".
                        if (ModInfo.ModStartType == 1)
                        {
                            gamePath = AppDomain.CurrentDomain.BaseDirectory;
                        }
                        
                        string versionPath = gamePath + "\\" + ModInfo.VersionName;
                        bool isModInstalled = BELTAZO.GameUtils.IsGameModInstalled(versionPath);
                        if (!isModInstalled)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
