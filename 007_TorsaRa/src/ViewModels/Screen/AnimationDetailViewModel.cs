/*
 * Shows one selected screen picture or animation and sends it to the gamepad. The picture comes
 * from the shared CurrentScreenPicInfo, which the list pages set before they navigate here, so the
 * constructor can already set the title and introduction text before OnNavigatedTo runs. Applying
 * the picture checks the connection type and publishes a loading start. It then converts the file
 * to bin according to its type. A failed conversion shows a mapped error; a successful one hands
 * the model to GamePadScreenPicService to send.
 */
using TorsaRa.Assets.Localization.Language;
using TorsaRa.Common;
using TorsaRa.Common.Constant;
using TorsaRa.Common.DataManager;
using TorsaRa.Common.Event;
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services.Api;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.Common.Utils;
using TorsaRa.Views.Screen;
using LibCommon.Common.Lib;
using LibCommon.Model;
using LibCommon.Utils;
using Middleware;
using Prism.Commands;
 
 
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Windows;

namespace TorsaRa.ViewModels.Screen
{
    /// <summary>
    /// 动图与图片查看
    /// </summary>
    class AnimationDetailViewModel : BaseModel, INavigationAware
    {



        private static LvImage2bin.CONVERT_PROCESS_CALLBACK callbackCvProcess;

        public string[] ConvertImgArrs; //转换成bin的文件列表记录

        public IntPtr[] ConvertImgArrsIntPtr;

        /// <summary>
        /// PicIntro is a field initializer, so it is filled before this body runs. With its four
        /// entries, Cate 2 shows picIntroType2, while Cate 4 leaves PicIntroduct unchanged.
        /// </summary>
        public AnimationDetailViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            ApplyToGamepadHandleCmd = new DelegateCommand(ApplyPic);
            if (CurrentScreenPicInfo.Type == "gif")
            {
                CurrentScreenPicInfo.Title = StrResources.gifTitle;
            }
            else
            {
                CurrentScreenPicInfo.Title = StrResources.picTitle;
            }
            if (CurrentScreenPicInfo.Cate <= PicIntro.Length - 1)
            {
                PicIntroduct = PicIntro[CurrentScreenPicInfo.Cate];
            }
        }

        /// <summary>
        /// 应用当前动图或图片，发给手柄
        /// </summary>
        public void ApplyPic()
        {
            // A wireless connection stops here after its error is shown, and nothing is converted
            // or sent.
            if (!CheckBefore()) return;
            //先正在下发
            UniqueData.TotalPicNum = 1;
            // The flag is cleared just before it is tested, so the branch below always runs. The
            // flag ends true, and FDGApplyPicResult is published with "0" on every apply.
            ServiceStatus.IsApplyPicCB = false;
            ServiceStatus.IsOpenLoading = false;
            if (!ServiceStatus.IsOpenLoading)
            {
                ServiceStatus.IsOpenLoading = true;
                EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<FDGApplyPicResult>().Publish("0");
            };
            string orgGifPath = CurrentScreenPicInfo.ImageFullPath;//源图片路径
            int convertRet = 0;
            string errorMsg = "";
            // Only the exact type string "gif" takes the animation path, which also sets GifType
            // to 1. Any other type, such as "jpg", goes through JpgToBin. Both paths set
            // ExchangeAll to 1.
            if (CurrentScreenPicInfo.Type == "gif")
            {
                convertRet = PicUtils.GifToBin(orgGifPath, CurrentScreenPicInfo);
                CurrentScreenPicInfo.GifType = 1;
                CurrentScreenPicInfo.ExchangeAll = 1;
            }
            else
            {
                convertRet = PicUtils.JpgToBin(orgGifPath, CurrentScreenPicInfo);
                CurrentScreenPicInfo.ExchangeAll = 1;
            }
            if (convertRet != 0)
            {
                // Codes 1 to 5 index ScreenError.Msg, so a return of 3 shows Msg[3]. Any other
                // non-zero code shows the generic text with the number appended, so -1 gives
                // "图片转写失败!-1".
                if (convertRet >= 1 && convertRet <= 5)
                {
                    errorMsg = ScreenError.Msg[convertRet];
                }
                else
                {
                    errorMsg = "图片转写失败!" + convertRet.ToString();
                }
                MainWindowViewModel.GetInstance().ShowError(errorMsg, 2000, false);
                FLog.d(errorMsg);
            }
            else//转换正确后，发送命令
            {

                // Reached only when the converter returned 0.
                GamePadScreenPicService.ApplyPicSendEventMsg(CurrentScreenPicInfo);


            }
        }

        /// <summary>
        /// bin转换回调进度
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="arg"></param>
        public static void CallBackConvertProcess(int progress, IntPtr arg)
        {
            // Only logs the reported progress value. It changes no state.
            FLog.d("detail page progress:" + progress.ToString());
        }

        private bool CheckBefore()
        {
            string error = "";
            // Only the wireless connection type is rejected, and every other type passes.
            if (UniqueData.SelFDGDeviceInfo.ConnectType == FDGConncetType.WIRELESS)
            {
                error = StrResources.WirelessModeNotSupport;
                MainWindowViewModel.GetInstance().ShowError(error, 2000, false);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否是主动导航的View页面
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false tells Prism not to reuse an existing instance of this view, so each
            // navigation here gets a fresh page.
            return false;
        }

        /// <summary>
        /// 页面从当前视图跳转其他视图前执行
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        /// <summary>
        /// 页面跳转到本视图之后，执行刷新等动作
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Without a "screenPic" parameter, the selection set before navigation stays. With
            // one, the shared value is replaced for every screen page.
            if (navigationContext.Parameters.ContainsKey("screenPic"))
            {
                CurrentScreenPicInfo = navigationContext.Parameters.GetValue<ScreenPicModel>("screenPic");
            }
        }

        private DelegateCommand applyToGamepadHandleCmd;
        /// <summary>
        /// 应用图标
        /// </summary>
        public DelegateCommand ApplyToGamepadHandleCmd
        {
            get => applyToGamepadHandleCmd;
            private set
            {
                // The private setter raises a change only when a different command object is
                // assigned.
                if (Equals(applyToGamepadHandleCmd, value))
                    return;
                applyToGamepadHandleCmd = value;
                this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(ApplyToGamepadHandleCmd)));
            }
        }

        private string[] PicIntro = new string[]{
            StrResources.picIntroType0,
            StrResources.picIntroType1,
            StrResources.picIntroType2,
            StrResources.picIntroType3
};

        private string picIntroduct;
        public string PicIntroduct
        {
            get { return picIntroduct; }
            set
            {
                // The comparison is ordinal, so only an exact, case-sensitive match skips the
                // notification.
                if (string.Equals(picIntroduct, value, StringComparison.Ordinal))
                    return;
                picIntroduct = value;
                RaisePropertyChanged(nameof(PicIntroduct));
            }
        }
    }
}
