/*
 * Downloads firmware packages and drives the loading and result messages on the main window view
 * model. Progress arrives through DownloadCallBackFunc: values from 0 to 100 update the loading
 * text, negative values show an error, and the first value of 100 or more reports success and
 * records the full saved path. UpdateFirmware starts a download, launches SaveFullFileName and
 * sends the upgrade command. DownloadZipFile starts the same progress-reporting download, also
 * fetches the zip through FirmwareService, extracts it into a new timestamped folder, and returns
 * the first file with the given extension, or an empty string.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels;
using LibCommon.Common.Delegate;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace TorsaRa.Common.Utils.Firmware
{
    public class FmUtils
    {
        public FmUtils()
        {
            // The callback is bound to this instance, but IsDownLoadSuccess is static, so creating
            // any instance resets the success guard shared by all of them.
            DownloadCallBack = DownloadCallBackFunc;
            IsDownLoadSuccess = false;
        }

        public IDelegateCallback DownloadCallBack { get; private set; }
        public static bool IsDownLoadSuccess;
        public static string SaveFileName { get; private set; }
        public string SaveFullFileName { get; private set; }
        public static byte McuType {  get; private set; }
        public void DownloadCallBackFunc(int res)
        {
            // Example: 40 shows the download text with "40%", -1 shows the error and hides the
            // loader, and 100 shows "100%" and then hides the loader in the block below.
            if (res >= 0 && res <= 100)
            {
                MainWindowViewModel.GetInstance().UpdateLoading(true, StrResources.Downloading + res.ToString() + "%");
            }
            else if (res < 0)
            {
                MainWindowViewModel.GetInstance().ShowError("下载过程出现异常,请检查升级工具是否已打开,如打开请关闭.!", 2000);
                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
            }
            if (res >= 100)
            {
                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
                // Guards against repeated reports of 100 or more, so the success message and the
                // path are set only once per download.
                if (IsDownLoadSuccess)
                { return; }
                IsDownLoadSuccess = true;
                MainWindowViewModel.GetInstance().ShowSuccess("固件升级工具启动成功!");
                SaveFullFileName = FileUtils.GetAppTmpDirectory() + SaveFileName;
            }
        }
        public void SendSoftwareUpgradeCmd(byte mcuType)
        {
            GamePadSetService.SendUpgradeCmd(mcuType);
        }
        public void UpdateFirmware(string url, byte type)
        {
            MainWindowViewModel.GetInstance().UpdateLoading(true, StrResources.Downloading);
            if (string.IsNullOrEmpty(url))
            {
                MainWindowViewModel.GetInstance().ShowError("下载连接配置异常，请反馈给客服人员！", 2000);
                MainWindowViewModel.GetInstance().UpdateLoading(false, "");
                return;
            }
            McuType = type;
            SaveFileName = UrlUtils.GetUriFileName(url);
            HttpRequest.DownloadFile(url, FileUtils.GetAppTmpDirectory(), SaveFileName, DownloadCallBack);
            // SaveFullFileName is set only in the callback, so this launches whatever path this
            // instance last recorded, which is null before any completed download.
            CommonUtils.StartProgress(SaveFullFileName);
            SendSoftwareUpgradeCmd(McuType);
        }

        public async Task<string> DownloadZipFile(string url, byte mcuType, string fileType = "bin")
        {
            IsDownLoadSuccess = false;

            string BinDownLoadUrl = url;
            string BinFullPath = string.Empty;
            if (!UrlUtils.IsZipUrl(BinDownLoadUrl))
            {
                MainWindowViewModel.GetInstance().ShowError("下载连接配置异常，请反馈给客服人员！", 2000);
                return string.Empty;
            }
            if (string.IsNullOrEmpty(url))
            {
                MainWindowViewModel.GetInstance().ShowError("下载连接配置异常，请反馈给客服人员！", 2000);
                return string.Empty;
            }
            MainWindowViewModel.GetInstance().UpdateLoading(true, StrResources.Downloading);
            McuType = mcuType;
            SaveFileName = UrlUtils.GetUriFileName(url);
            // The same URL is fetched twice: this download goes to the app temp folder and reports
            // progress, while the one below goes to the Internet cache folder and is the one
            // extracted.
            HttpRequest.DownloadFile(BinDownLoadUrl, FileUtils.GetAppTmpDirectory(), SaveFileName, DownloadCallBack);
            #region 下载固件
            string fileExtension = Path.GetExtension(BinDownLoadUrl);
            Uri fileUri = new Uri(BinDownLoadUrl);
            string fileName = Path.GetFileName(fileUri.LocalPath);
            string localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), fileName);

            // A millisecond timestamp gives each call a fresh folder, so files from earlier
            // extractions never mix with the new ones.
            string targetDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), $"LannomexFirmwareDownload\\{TimeUtils.GetCurrentUnixTimestampMillis()}");

            await FirmwareService.DownloadFileAsync(BinDownLoadUrl, localFilePath);
            FirmwareService.ExtractZipFile(localFilePath, targetDirectory);
            // Only the folder's top level is searched, and First takes whichever match the file
            // system lists first; no match leaves the empty string to be returned.
            var binFiles = Directory.EnumerateFiles(targetDirectory, $"*.{fileType}");
            if (binFiles.Any())
            {
                BinFullPath = binFiles.First();
            }
            #endregion
            return BinFullPath;
        }
    }
}
