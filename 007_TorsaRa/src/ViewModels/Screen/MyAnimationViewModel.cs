/*
 * Lets the user pick an image or GIF, converts it into the gamepad's binary screen format and
 * sends it, or restores the device's built-in default animation. InitUIData chooses the default
 * asset paths and the frame limit from the selected device's family (K2 series, DeviceId 29, or
 * others). uploadFile checks the connection, runs ProcessResource to measure the file, asks about
 * too many frames, crops anything over 160x80, merges a background layer on K2, converts again and
 * updates the preview bindings. ApplyCustomToGamepad and StartApplyPic send CurrentScreenPicInfo,
 * while RecoryDefault leads to ApplyDefaultToGamepad, which sends one asset on K2 or six JPG
 * groups one after another. The methods share openFilePath, CurrentScreenPicInfo and the global
 * UniqueData and ServiceStatus state.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.Dialog.Windwos;
using TorsaRa.Views.Screen;
using LibCommon;
using LibCommon.Model;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace TorsaRa.ViewModels.Screen
{
    internal class MyAnimationViewModel : BaseModel
    {
        /// <summary>
        /// Backing field for UserSelectGif, the path shown as the preview; reset to the default
        /// asset whenever an upload is cancelled or fails.
        /// </summary>
        private string userSelectGif;
        /// <summary>
        /// Last error text shown through ShowError or NotificationHelper.
        /// </summary>
        public string errorMsg;




        /// <summary>
        /// Backing field for GifWidth, the preview width: 130 after InitUIData, then 160 or the
        /// image's own width after an upload.
        /// </summary>
        private int gifWidth;


        /// <summary>
        /// Path of the file being uploaded; uploadFile replaces it with the cropped path and, on
        /// K2, the merged path, and ProcessResource and CutUploadFile read it.
        /// </summary>
        public string openFilePath;

        /// <summary>
        /// Frame limit for uploads; InitUIData sets 17 for K1 and 35 for K2, and it is passed to
        /// the crop window and the merge and put into error messages.
        /// </summary>
        public int MaxGifFrameNum = 17;

        /// <summary>
        /// Replaced by the device-specific DefaultGif in InitUIData; ApplyCustomToGamepad treats a
        /// preview equal to this path as nothing uploaded.
        /// </summary>
        public string DefaultGifPath = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\default_ani.gif";


        /// <summary>
        /// Frame frequency per default group, indexed by group number 1 to 6; slot 0 is never read
        /// because groups start at 1, so group 1 uses 20.
        /// </summary>
        public int[] defaultJpgFreq = { 0, 20, 10, 10, 10, 9, 4 };

        /// <summary>
        /// Largest JPG count allowed in each default group folder; getFileName rejects a folder
        /// with none or more than this, e.g. more than 8 files in group 2.
        /// </summary>
        public int[] defaultJpgMaxNum = { 0, 3, 8, 6, 8, 14, 5 };




        /// <summary>
        /// Seven slots so the group number can index directly; slot 0 stays null. The relative
        /// paths are not read here, and the absolute ones are scanned by getFileName.
        /// </summary>
        public string[] defaultGifDirPaths = new string[7];
        public string[] defaultGifDirPathsAbs = new string[7];
        /// <summary>
        /// Per group, the full JPG paths and their ANSI copies in unmanaged memory, filled by
        /// getFileName and passed to JpgsDirToBin.
        /// </summary>
        public string[][] defaultJpg = new string[7][];
        public IntPtr[][] defaultJpgIntPtr = new IntPtr[7][];




        /// <summary>
        /// Default asset for K2 devices; InitUIData sets it to the same path as DefaultGif and
        /// ApplyDefaultToGamepad converts it.
        /// </summary>
        public string defaultK2GifPath = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\k2\\default.gif";

        /// <summary>
        /// Stored as TotalLength on every default group model sent by ApplyDefaultToGamepad.
        /// </summary>
        public int DefaultFileTotalLength = 443576;

        public int DefaultSendTotalLength = 0;

        private bool showBarSideBox = false;
        /// <summary>
        /// Wires the upload, restore and apply commands, then runs InitUIData so device-dependent
        /// paths and limits are set before the view binds.
        /// </summary>
        public MyAnimationViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            UploadFileCommand = new DelegateCommand(uploadFile);

            RecoveryCmd = new DelegateCommand(RecoryDefault);

            ApplyToGamepadCmd = new DelegateCommand(ApplyCustomToGamepad);


            InitUIData();
        }


        /// <summary>
        /// Runs at construction and again from RecoryDefault, so every call also resets the preview
        /// to the default asset and the width to 130.
        /// </summary>
        public void InitUIData()
        {
            InitData();

            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                //预留
            }
            else
            {
                // DeviceId 29 reads its group JPGs from the K1Pirate folders; the relative paths
                // point at the shared folders in both branches.
                if (UniqueData.SelFDGDeviceInfo?.DeviceId == 29)
                {
                    for (int i = 1; i <= 6; i++)
                    {
                        defaultGifDirPathsAbs[i] = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K1Pirate\\" + i + "\\";
                        defaultGifDirPaths[i] = "images\\default\\" + i + "\\";
                    }
                }
                else
                {
                    for (int i = 1; i <= 6; i++)
                    {
                        defaultGifDirPathsAbs[i] = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\" + i + "\\";
                        defaultGifDirPaths[i] = "images\\default\\" + i + "\\";
                    }
                }
                
            }




            // EVA and STN use a GIF default and ACC and WELTAREX a JPG; the extension later
            // decides between GifToBin and JpgToBin. Other K2 models use a folder named after
            // ResName.
            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                if (GamePadVersionUtils.IsK2EVA(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2EVA\\default.gif";
                }
                else if (GamePadVersionUtils.IsK2STN(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2STN\\default.gif";
                }
                else if (GamePadVersionUtils.IsK2ACC(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2ACC\\default.jpg";
                }
                else if (GamePadVersionUtils.IsWELTAREX(UniqueData.SelFDGDeviceInfo))
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K2WELTAREX\\default.jpg";
                }
                else
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\" + UniqueData.SelFDGDeviceInfo.ResName + "\\default.gif";
                }
                IsShowK2Box = true;
                IsShowK1Box = false;
                // Keeps the K2 send path in ApplyDefaultToGamepad on the same file as the preview.
                defaultK2GifPath = DefaultGif;
            }
            else
            {
                if (UniqueData.SelFDGDeviceInfo?.DeviceId == 29)
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\K1Pirate\\default_ani.gif";
                }
                else
                {
                    DefaultGif = AppDomain.CurrentDomain.BaseDirectory + "images\\default\\default_ani.gif";
                }
                
            }
            // RecoryDefault's File.Exists check and ApplyCustomToGamepad's comparison both depend
            // on this device-specific path.
            DefaultGifPath = DefaultGif;



            UserSelectGif = DefaultGifPath;
            GifWidth = 130;
            ShowBarSideBox = true;

            // Devices in neither series keep the current limit, 17 at first.
            if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
            {
                MaxGifFrameNum = 17;
            }
            else if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                MaxGifFrameNum = 35;
            }

        }




        /// <summary>
        /// Command handler for choosing a file; the model is replaced first, so no measurements
        /// from an earlier upload take part in the checks below.
        /// </summary>
        private async void uploadFile()
        {
            CurrentScreenPicInfo = new ScreenPicModel();
            if (!CheckBefore())
            {
                return;
            }
            string errorMsg = "";
            //获取文件路径
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog
            {
                InitialDirectory = "",
                Filter = "图片文件(*.jpg, *.png, *.gif) | *.jpg; *.png; *.gif",
                FilterIndex = 2,
                RestoreDirectory = true,
            };
            // The dialog result is not read; a cancelled dialog leaves FileName empty, which the
            // check below treats as no file.
            ofd.ShowDialog();


            openFilePath = ofd.FileName.Trim();



            if (!String.IsNullOrEmpty(openFilePath))
            {
                // This first conversion fills GifNum, PicWidth and PicHeight for the frame and
                // size checks; its code is replaced by the second conversion's.
                int res = await ProcessResource();

                bool IsContinue = true;
                // Too many frames raises a Confirm/cancel prompt: confirming goes on to the crop
                // window, which gets MaxGifFrameNum, and cancelling shows the frame error and
                // resets the preview.
                if (CurrentScreenPicInfo.GifNum > MaxGifFrameNum)
                {

                    var showContent = StrResources.screen_frame_max_error_tip;
                    showContent = showContent.Replace("_NUM_", MaxGifFrameNum.ToString());

                    // A callback result of 1 keeps going and any other value stops; the dialog is
                    // modal, so IsContinue is read after it closes.
                    WindowDialogCommon dialog = new WindowDialogCommon(2, StrResources.ApplicationTips, showContent, StrResources.Confirm, StrResources.cancel22, delegate (int result)
                    {
                        if (result == 1)
                        {
                            IsContinue = true;
                        }
                        else
                        {
                            IsContinue = false;
                        }
                    }
                    );
                    dialog.Owner = Application.Current.MainWindow;
                    dialog.ShowDialog();

                }
                if (!IsContinue)
                {
                    ShowFrameError();
                    UserSelectGif = DefaultGif;
                    return;
                }



                // Either side over the 160x80 screen opens the cropper, e.g. 200x80 fails on
                // width; an empty or null path from it ends the upload without touching the
                // preview.
                if (CurrentScreenPicInfo.PicWidth > 160 || CurrentScreenPicInfo.PicHeight > 80)
                {

                    if (IsContinue)
                    {
                        openFilePath = CutUploadFile();
                        if (String.IsNullOrEmpty(openFilePath))
                        {
                            return;
                        }
                    }
                }

                // On K2 the file is merged onto a 160x80 background layer and the merged file's
                // path replaces openFilePath.
                if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
                {
                    openFilePath = PicUtils.MergeBgLayer(openFilePath, 160, 80, MaxGifFrameNum);
                }


                // Converting again on the final cropped or merged file makes CurrentScreenPicInfo
                // describe what will actually be sent.
                res = await ProcessResource();


                // Codes 1 to 5 have messages in ScreenError.Msg; any other nonzero code, including
                // -1 for an empty path, gets the generic text with the code appended, e.g. 7 ends
                // in "7".
                if (res != 0)
                {
                    if (res >= 1 && res <= 5)
                    {
                        errorMsg = ScreenError.Msg[res];
                    }
                    else
                    {
                        errorMsg = "图片转写失败!" + res;
                    }
                    MainWindowViewModel.GetInstance().ShowError(errorMsg);

                    UserSelectGif = DefaultGif;
                    return;
                }


                // Preview width is capped at 160: a 150 pixel image shows at 160, a 100 pixel one
                // at 100.
                if (CurrentScreenPicInfo.PicWidth > 130)
                {
                    GifWidth = 160;
                    ShowBarSideBox = false;
                }
                else
                {
                    GifWidth = CurrentScreenPicInfo.PicWidth;
                    ShowBarSideBox = false;
                }


                // Once the preview differs from DefaultGifPath, ApplyCustomToGamepad accepts the
                // upload.
                UserSelectGif = openFilePath;
            }
        }

        /// <summary>
        /// Opens the modal crop window 78 pixels below and 126 to the right of the main window's
        /// corner and returns the path it produced; RequestClose closes the window.
        /// </summary>
        private string CutUploadFile()
        {

            if (string.IsNullOrEmpty(openFilePath))
            {
                return null;
            }
            // 打开裁剪图片的窗口
            CutImageView cutImageView = new CutImageView(openFilePath, MaxGifFrameNum);
            cutImageView.RequestClose += (s, e) =>
            {
                cutImageView.Close();
            };
            cutImageView.Owner = Application.Current.MainWindow;
            cutImageView.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            cutImageView.Top = Application.Current.MainWindow.Top + 78;
            cutImageView.Left = Application.Current.MainWindow.Left + 126;
            cutImageView.ShowDialog();

            return cutImageView.CutFileFullPath;
        }

        /// <summary>
        /// Returns -1 with no path, otherwise the converter's code, where 0 means success. The
        /// loading overlay is shown for a 1 second wait before converting and hidden 100 ms after.
        /// </summary>
        private async Task<int> ProcessResource()
        {
            if (string.IsNullOrEmpty(openFilePath))
            {
                return -1;
            }
            MainWindowViewModel.GetInstance().UpdateLoading(true);
            await Task.Delay(1000);
            //本身为gif 直接解析 
            CurrentScreenPicInfo.Type = Path.GetExtension(openFilePath).ToLower();
            var res = CurrentScreenPicInfo.Type == ".gif" ? PicUtils.GifToBin(openFilePath, CurrentScreenPicInfo) : PicUtils.JpgToBin(openFilePath, CurrentScreenPicInfo);
            await Task.Delay(100);
            MainWindowViewModel.GetInstance().UpdateLoading(false);
            return res;
        }

        /// <summary>
        /// Restore command: re-runs InitUIData to reset paths and preview, checks the default asset
        /// exists, then sends the default to the pad.
        /// </summary>
        private void RecoryDefault()
        {
            InitUIData();

            // Only the single default asset is checked here; the six K1 group folders are checked
            // later by getFileName.
            if (!File.Exists(DefaultGifPath))
            {
                errorMsg = StrResources.DefaultResourcesNotExists;
                MainWindowViewModel.GetInstance().ShowError(errorMsg);
                return;

            }


            ApplyDefaultToGamepad();
        }

        /// <summary>
        /// Apply command: needs an uploaded file, a wired connection and a frame count within the
        /// limit. K1 images wider than 130 need one more confirmation, and declining sends nothing.
        /// </summary>
        private void ApplyCustomToGamepad()
        {

            // UserSelectGif equals DefaultGifPath from every InitUIData call until an upload
            // succeeds.
            if (string.IsNullOrEmpty(UserSelectGif) || UserSelectGif == DefaultGifPath)
            {
                errorMsg = StrResources.BeforeUploadTip;
                MainWindowViewModel.GetInstance().ShowError(errorMsg);
                return;
            }
            if (!CheckBefore())
            {
                return;
            }
            if (CurrentScreenPicInfo.GifNum > MaxGifFrameNum)
            {
                ShowFrameError();
                return;
            }
            if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo) && CurrentScreenPicInfo.PicWidth > 130)
            {
                WindowDialogCommon dialog = new WindowDialogCommon(2, StrResources.ApplicationTips, StrResources.ConfirmToApply, StrResources.Confirm, StrResources.cancel22, delegate (int result)
                {
                    if (result == 1)
                    {
                        // 确认操作
                        StartApplyPic();
                    }
                }
                );
                dialog.Owner = Application.Current.MainWindow;
                dialog.ShowDialog();


            }
            else
            {
                StartApplyPic();
            }

        }

        /// <summary>
        /// Puts the current limit into the message whether the resource uses the _NUM_ placeholder
        /// or a literal 17 or 35, e.g. with limit 35 a "17" becomes "35".
        /// </summary>
        private void ShowFrameError()
        {
            errorMsg = StrResources.GIFFramesWithin17;
            errorMsg = errorMsg.Replace("_NUM_", MaxGifFrameNum.ToString());
            errorMsg = errorMsg.Replace("17", MaxGifFrameNum.ToString());
            errorMsg = errorMsg.Replace("35", MaxGifFrameNum.ToString());
            MainWindowViewModel.GetInstance().ShowError(errorMsg);
        }

        /// <summary>
        /// Sends CurrentScreenPicInfo as one group: publishes "0" on FDGApplyPicResult, sets
        /// GifType and ExchangeAll to 1 and hands the model to ApplyPicSendEventMsg.
        /// </summary>
        private void StartApplyPic()
        {
            CurrentScreenPicInfo.TotalGroupNum = 1;
            UniqueData.TotalGroupNum = 1;
            // The flag is cleared just before the check, so the "0" event is published on every
            // call and the flag is then set.
            ServiceStatus.IsOpenLoading = false;
            if (!ServiceStatus.IsOpenLoading)
            {
                ServiceStatus.IsOpenLoading = true;
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<FDGApplyPicResult>().Publish("0");
            }

            CurrentScreenPicInfo.GifType = 1;
            CurrentScreenPicInfo.ExchangeAll = 1;

            GamePadScreenPicService.ApplyPicSendEventMsg(CurrentScreenPicInfo);
        }



        /// <summary>
        /// K2 converts the single default asset and sends it through StartApplyPic, publishing
        /// "close" to end the progress state if conversion fails. Other devices send six JPG groups
        /// on a background task.
        /// </summary>
        private void ApplyDefaultToGamepad()
        {
            if (!CheckBefore())
            {
                return;
            }
            ServiceStatus.IsOpenLoading = false;
            if (!ServiceStatus.IsOpenLoading)
            {
                ServiceStatus.IsOpenLoading = true;
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<FDGApplyPicResult>().Publish("0");
            }


            if (GamePadVersionUtils.IsK2Serial(UniqueData.SelFDGDeviceInfo))
            {
                CurrentScreenPicInfo = new ScreenPicModel();
                CurrentScreenPicInfo.CurrentGroupNum = 1;
                UniqueData.TotalGroupNum = 1;
                CurrentScreenPicInfo.Type = Path.GetExtension(defaultK2GifPath).ToLower();
                int res = CurrentScreenPicInfo.Type == ".gif" ? PicUtils.GifToBin(defaultK2GifPath, CurrentScreenPicInfo) : PicUtils.JpgToBin(defaultK2GifPath, CurrentScreenPicInfo);
                if (res != 0)
                {
                    errorMsg = StrResources.Error1;
                    NotificationHelper.ShowWinError("图片应用失败", errorMsg);
                    EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<FDGApplyPicResult>().Publish("close");
                    return;
                }
                StartApplyPic();
            }
            else
            {
                // Runs on a worker thread so the polling and 5 second pauses below don't block the
                // UI.
                Task.Run(async () =>
                {
                    byte PicGroupNum = 6;

                    UniqueData.TotalPicNum = PicGroupNum;
                    UniqueData.TotalGroupNum = PicGroupNum;
                    byte[] sTypes = new byte[PicGroupNum];

                    // getFileName fills defaultJpg and defaultJpgIntPtr for all six groups; false
                    // means a folder had no JPGs or too many, and nothing is sent.
                    if (getFileName())
                    {
                        for (byte i = 1; i <= sTypes.Length; i++)
                        {
                            // A disconnect stops the remaining groups.
                            if (UniqueData.IsConnected == false)
                            {
                                break;
                            }
                            UniqueData.CurrentPicNum = i;
                            // Cleared before each group; the wait loop below resumes once it
                            // becomes true again.
                            ServiceStatus.IsStartNextPic = false;




                            ScreenPicModel screenPicInfo = new ScreenPicModel();
                            screenPicInfo.IsDefault = true;//标记为开箱图片
                            screenPicInfo.TotalLength = DefaultFileTotalLength;
                            screenPicInfo.TotalGroupNum = PicGroupNum;
                            screenPicInfo.CurrentGroupNum = i;


                            // Each group converts into tmp\ plus its number, into a file named
                            // group-seconds.bin, e.g. group 3 at 1234 seconds gives
                            // tmp\3\3-1234.bin.
                            string baseBinDstPath = AppDomain.CurrentDomain.BaseDirectory + "tmp\\" + i;
                            if (!Directory.Exists(baseBinDstPath))
                            {
                                Directory.CreateDirectory(baseBinDstPath);
                            }
                            long dateTimes = new DateTimeOffset(DateTime.UtcNow).ToUnixTimeSeconds();
                            screenPicInfo.BinFullPath = baseBinDstPath + "\\" + i + "-" + dateTimes + ".bin";


                            // The first JPG gives width and height, the file count gives GifNum,
                            // and the group number sets GifType and picks Freq.
                            if (defaultJpg[i].Length!=0)
                            {
                                PicUtils.ReSolvesPicWidthHeight(defaultJpg[i][0], screenPicInfo);
                                screenPicInfo.GifNum = defaultJpg[i].Length;
                                screenPicInfo.GifType = i;
                                screenPicInfo.Freq = defaultJpgFreq[i];

                            }
                            // Only K1 devices convert and send; any other device passes through
                            // the loop without sending.
                            if (GamePadVersionUtils.IsK1Serial(UniqueData.SelFDGDeviceInfo))
                            {
                               if (PicUtils.JpgsDirToBin(defaultJpgIntPtr[i],  screenPicInfo) == 0)
                               {
                                  GamePadScreenPicService.ApplyPicSendEventMsg(screenPicInfo);
                                  // Polls every 200 ms until IsStartNextPic is set or the pad
                                  // disconnects, then waits 5 seconds before the next group.
                                  while (true)
                                  {
                                       //等待一段时间，检查状态
                                        await Task.Delay(200);
                                        //检查是否完成传输
                                        if (ServiceStatus.IsStartNextPic == true || UniqueData.IsConnected == false)
                                        {
                                            break;
                                        }
                                  }
                                  ServiceStatus.IsStartNextPic = false;
                                  await Task.Delay(5000);
                                }
                               else
                               {
                                  errorMsg = StrResources.Error1;
                                  NotificationHelper.ShowWinError("图片应用失败", errorMsg);
                                  break;
                                }
                            }
                        }
                   }
                    else
                    {
                        errorMsg = StrResources.DefaultResourcesNotExists;
                        NotificationHelper.ShowWinError("图片应用失败", errorMsg);
                    }
                });
            }


        }

        /// <summary>
        /// Scans group folders 1 to 6 and needs between 1 and defaultJpgMaxNum[i] JPGs in each,
        /// e.g. 5 in group 6 passes and 6 fails. The first failing folder returns false and leaves
        /// earlier groups filled; file order is whatever GetFiles returns.
        /// </summary>
        public bool getFileName()
        {
            for (int i = 1; i <= 6; i++)
            {
                DirectoryInfo folder = new DirectoryInfo(defaultGifDirPathsAbs[i]);
                int NumMaxFiles = folder.GetFiles("*.jpg").Count();
                if (NumMaxFiles > 0 && NumMaxFiles <= defaultJpgMaxNum[i])
                {
                    defaultJpg[i] = new string[NumMaxFiles];
                    defaultJpgIntPtr[i]  = new IntPtr[NumMaxFiles];

                    for (int j = 0; j < NumMaxFiles; j++)
                    {
                        defaultJpg[i][j] = defaultGifDirPathsAbs[i] + folder.GetFiles("*.jpg")[j].Name;
                        // StringToHGlobalAnsi copies the path into unmanaged memory; these
                        // pointers are what JpgsDirToBin receives.
                        defaultJpgIntPtr[i][j] = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(defaultJpg[i][j]);
                        FLog.d(folder.GetFiles("*.jpg")[j].Name);
                    }
                }
                else
                {
                    return false;
                }


            }

            return true;
        }

        /// <summary>
        /// Upload, apply and restore all call this first; a wireless connection is refused with a
        /// message.
        /// </summary>
        private bool CheckBefore()
        {
            if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.Wireless)
            {
                errorMsg = StrResources.WirelessModeNotSupport;
                MainWindowViewModel.GetInstance().ShowError(errorMsg);
                return false;
            }
            return true;
        }






        /// <summary>
        /// Ordinal comparison raises the change notification only when the path really changes.
        /// </summary>
        public string UserSelectGif
        {
            get { return userSelectGif; }
            set
            {
                if (string.Equals(userSelectGif, value, StringComparison.Ordinal))
                    return;
                userSelectGif = value;
                RaisePropertyChanged("UserSelectGif");
            }
        }

        public int GifWidth
        {
            get { return gifWidth; }
            set
            {
                if (gifWidth == value)
                    return;
                gifWidth = value;
                RaisePropertyChanged("GifWidth");
            }
        }
        public bool ShowBarSideBox
        {
            get { return showBarSideBox; }
            set
            {
                if (showBarSideBox == value)
                    return;
                showBarSideBox = value;
                RaisePropertyChanged("ShowBarSideBox");
            }
        }

        private DelegateCommand uploadFileCommand;

        public DelegateCommand UploadFileCommand
        {
            get => uploadFileCommand;
            private set
            {
                if (Equals(uploadFileCommand, value))
                    return;
                uploadFileCommand = value;
                OnPropertyChanged(nameof(UploadFileCommand));
            }
        }
        private DelegateCommand cutUploadFileCommand;

        public DelegateCommand CutUploadFileCommand
        {
            get => cutUploadFileCommand;
            private set
            {
                if (Equals(cutUploadFileCommand, value))
                    return;
                cutUploadFileCommand = value;
                OnPropertyChanged(nameof(CutUploadFileCommand));
            }
        }

        private DelegateCommand recoveryCmd;
        public DelegateCommand RecoveryCmd
        {
            get => recoveryCmd;
            private set
            {
                if (Equals(recoveryCmd, value))
                    return;
                recoveryCmd = value;
                OnPropertyChanged(nameof(RecoveryCmd));
            }
        }

        private DelegateCommand applyToGamepadCmd;
        public DelegateCommand ApplyToGamepadCmd
        {
            get => applyToGamepadCmd;
            private set
            {
                if (Equals(applyToGamepadCmd, value))
                    return;
                applyToGamepadCmd = value;
                OnPropertyChanged(nameof(ApplyToGamepadCmd));
            }
        }

        /// <summary>
        /// Created lazily on first read; opens a fixed web page in the browser.
        /// </summary>
        private DelegateCommand _postCmd;

        public DelegateCommand PostCmd => _postCmd ?? (_postCmd = new DelegateCommand(ExecutePostCmd));

        private void ExecutePostCmd()
        {
            LibCommon.Utils.Link.OpenInBrowser("http://data.example/api/web/link?u=1700644138");
        }
    }



}
