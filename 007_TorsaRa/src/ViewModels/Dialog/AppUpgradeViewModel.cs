/*
 * Runs the app-upgrade dialog. The constructor hides every panel and fetches the upgrade model on
 * a background task, which then shows the upgrade panel. The update command downloads the
 * installer into an application-data folder, and the download reports progress back through
 * ReportProgress, which switches the process panel to the success panel at 100. After the download
 * the installer is started and CloseRequest is raised. A download exception is logged and switches
 * the view to the error panel.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using TorsaRa.Common.Interface;
using TorsaRa.Common.Services.Api;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;


namespace TorsaRa.ViewModels.Dialog
{
    /// <summary>
    /// 版本升级
    /// </summary>
    public class AppUpgradeViewModel : BindableBase, IDialogAware, IDownProgressReport
    {
        /// <summary>
        /// Set only by ExecuteUpdateCommand, so InstallCommand and InstallExe find no file and do
        /// nothing until an update has run.
        /// </summary>
        public String InstallPath;

        #region 字段
        private DelegateCommand _UpdateCommand;
        private int progressBar;
        private bool isShowUpgrade;
        private bool isShowSuccess;
        private bool isShowError;
        private bool isShowProcess;
        private LannomexAppModel lannomexAppModel;
        private DelegateCommand _InstallCommand;
        private DelegateCommand<string> _GoUrlCmd;
        private bool isForce;
        #endregion

        #region 构造函数及初始化
        /// <summary>
        /// Construction returns before the model is fetched because InitData runs on a thread-pool
        /// task; IsForce is assigned only after that task has been queued.
        /// </summary>
        public AppUpgradeViewModel(bool isForce = false)
        {
            InitUIData();
            Task.Run(() =>
            {
                InitData();
            });
            IsForce = isForce;
        }

        public void InitUIData()
        {
            IsShowUpgrade = false;
            IsShowSuccess = false;
            IsShowError = false;
            IsShowProcess = false;
        }


 
		
		
		

        /// <summary>
        /// 初始化数据
        /// </summary>
        public async void InitData()
        {
            // The upgrade panel is shown only after this await assigns the model, so bindings to
            // the model's fields already have data when the panel appears.
            LannomexAppModel = await LannomexAppService.GetLannomexAppModel();
            //显示升级界面
            IsShowUpgrade = true;
        }
        #endregion

        #region 升级

        public DelegateCommand UpdateCommand => _UpdateCommand ?? (_UpdateCommand =
                                                    new DelegateCommand(ExecuteUpdateCommand));

        /// <summary>
        /// Hides the upgrade panel and shows progress, builds the installer path, downloads unless
        /// the file already exists, then installs.
        /// </summary>
        private async void ExecuteUpdateCommand()
        {
            IsShowUpgrade = false;
            IsShowProcess = true;
            var folderPath = Path.Combine(Environment.GetFolderPath(
                            Environment.SpecialFolder.ApplicationData), "LannomexPCSpace");

            // CreateDirectory must run first so the downloader has an existing folder to write
            // into.
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            // Joins the folder and the file name derived from apk_url; if GetFileNameByUrl returns
            // "setup.exe", the path becomes the folder followed by \setup.exe.
            InstallPath = folderPath + "\\" + LannomexAppService.GetFileNameByUrl(LannomexAppModel.apk_url);

            try
            {
                // An existing file at the path skips the download entirely, so no progress is
                // reported and InstallExe runs at once.
                if(!File.Exists(InstallPath))
                   await LannomexAppService.DownloadInstaller(this, LannomexAppModel.apk_url, InstallPath);
            }
            catch (Exception ex)
            {
                // A failed download shows the window's error state instead of ending the app.
                FLog.LogException(ex);
                IsShowProcess = false;
                IsShowError = true;
                return;
            }
            // Reached only when no exception was thrown; InstallExe checks again that the file
            // exists before running it.
            InstallExe();


        }

        public DelegateCommand InstallCommand => _InstallCommand ?? (_InstallCommand =
                                                          new DelegateCommand(ExecuteInstallCommand));

        private void ExecuteInstallCommand()
        {
            // Unlike InstallExe, this starts the installer without raising CloseRequest, so the
            // dialog stays open.
            if (File.Exists(InstallPath))
                      LannomexAppService.RunInstaller(InstallPath);
        }


        public DelegateCommand<string> GoUrlCmd => _GoUrlCmd ?? (_GoUrlCmd =
                                                     new DelegateCommand<string>(ExecuteGoUrlCmd));

        private void ExecuteGoUrlCmd(string param)
        {
            // The URL comes from the command parameter bound in the view.
            Link.OpenInBrowser(param);
           
        }

        #endregion

        #region 属性
        public int ProgressBar
        {
            get => progressBar;
            set
            {
                // Skipping equal values avoids raising PropertyChanged for every repeated progress
                // report.
                if (progressBar == value) return;
                progressBar = value;
                RaisePropertyChanged("ProgressBar");
            }
        }

        /// <summary>
        /// 正在升级页面
        /// </summary>
        public bool IsShowUpgrade
        {
            get => isShowUpgrade;
            set
            {
                if (isShowUpgrade == value) return;
                isShowUpgrade = value;
                RaisePropertyChanged("IsShowUpgrade");
            }
        }
        /// <summary>
        /// 成功显示界面
        /// </summary>
        public bool IsShowSuccess
        {
            get => isShowSuccess;
            set
            {
                if (isShowSuccess == value) return;
                isShowSuccess = value;
                RaisePropertyChanged("IsShowSuccess");
            }
        }
        /// <summary>
        /// 升级异常界面
        /// </summary>
        public bool IsShowError
        {
            get => isShowError;
            set
            {
                if (isShowError == value) return;
                isShowError = value;
                RaisePropertyChanged("IsShowError");
            }
        }

        public bool IsShowProcess
        {
            get => isShowProcess;
            set
            {
                if (isShowProcess == value) return;
                isShowProcess = value;
                RaisePropertyChanged("IsShowProcess");
            }
        }

        /// <summary>
        /// 是否为强制升级
        /// </summary>
        public bool IsForce
        {
            get => isForce;
            set
            {
                if (isForce == value) return;
                isForce = value;
                RaisePropertyChanged("IsForce");
            }
        }


        /// <summary>
        /// 版本更新的数据Model
        /// </summary>
        public LannomexAppModel LannomexAppModel
        {
            get => lannomexAppModel;
            set
            {
                // The static Equals accepts null on either side, so the first assignment of a
                // model still raises the change.
                if (Equals(lannomexAppModel, value)) return;
                lannomexAppModel = value;
                RaisePropertyChanged("LannomexAppModel");
            }
        }

        #endregion

        #region IDialogAware and other calss

        public string Title => "Upgrade";

        /// <summary>
        /// 请求关闭对话（指示框的DialogResult）
        /// </summary>
        public event Action<IDialogResult> RequestClose;

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public event Action CloseRequest;


        /// <summary>
        /// Returns true unconditionally, so the dialog can be closed even when IsForce is true.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// 对话框被关闭时做相应处理
        /// </summary>
        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

        }



        /// <summary>
        /// 下载进度
        /// </summary>
        /// <param name="percentage"></param>
        public void ReportProgress(int percentage)
        {
            // Called through IDownProgressReport by the download service. For example, 99 only
            // moves the bar, while 100 or more also swaps the process panel for the success panel.
            ProgressBar = percentage;
            if (percentage >= 100)
            {
                IsShowProcess = false;
                IsShowSuccess = true;
            }
        }

        public void InstallExe()
        {
            if (File.Exists(InstallPath))
            {
                LannomexAppService.RunInstaller(InstallPath);
                // Raises CloseRequest rather than RequestClose; the null-conditional call does
                // nothing when no handler is attached, so the window then stays open.
                CloseRequest?.Invoke();
            }
        }


        #endregion








    }

}
