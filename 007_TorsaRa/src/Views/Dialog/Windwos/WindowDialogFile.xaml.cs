/*
 * Shows a message dialog whose Confirm, Cancel and Close buttons each close the window and then
 * pass a result code and a folder path to an optional callback. The constructor sets the texts and
 * chooses which buttons are visible. Each Set method changes one colour or alignment field and
 * reruns InitUI, so the change shows at once. OpenFileButton_Click lets the user pick a folder,
 * keeps it in selGamePath and writes it to the local ini setting.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LibCommon.Common.Delegate;
using LibCommon.Utils;

namespace TorsaRa.Views.Dialog.Windwos
{
    /// <summary>
    /// WindowDialogFile.xaml 的交互逻辑
    /// </summary>
    public partial class WindowDialogFile : Window
    {
        /// <summary>
        /// May be null; the button handlers then only close the window.
        /// </summary>
        private LibCommon.Common.Delegate.ISDelegateCallback mIDelegateCallback;

        /// <summary>
        /// Dialog modes for the constructor: DIALOG_OK hides Cancel, DIALOG_OK_FORCE also hides the
        /// title close button, and DIALOG_OK_CANCEL keeps every button.
        /// </summary>
        public const int DIALOG_OK = 0;
        public const int DIALOG_OK_FORCE = 1;
        public const int DIALOG_OK_CANCEL = 2;

        public const int RESULT_OK = 1;
        public const int RESULT_CANCEL = 0;
        public const int RESULT_CLOSE = 2;

        public bool isApplicationActive = false;

        public string TitleColor = "#FFFFFF";
        public string BtnStyle = "right";
        public string BtnOkBgColor = "#0074ff";


        /// <summary>
        /// Stays empty until the user confirms a folder, so the callback gets an empty string if no
        /// folder was picked.
        /// </summary>
        public string selGamePath="";


        public WindowDialogFile(int dialog, string title, string content, String strOk, String strCancel, LibCommon.Common.Delegate.ISDelegateCallback iDelegateCallback)
        {
            InitializeComponent();

            this.mLabelTitle.Content = title;
            this.mLabelContent.Text = content;
            this.mIDelegateCallback = iDelegateCallback;
            if (strOk is not null)
            {
                this.mButtonConfirm.Content = strOk;
            }
            if (strCancel is not null)
            {
                this.mButtonCancel.Content = strCancel;
            }

            if (DIALOG_OK == dialog)
            {
                this.mButtonCancel.Visibility = Visibility.Collapsed;
            }
            else if (DIALOG_OK_FORCE == dialog)
            {
                this.mButtonCancel.Visibility = Visibility.Collapsed;
                // Hidden keeps the button's layout space, unlike Collapsed, and Confirm is the
                // only button left.
                this.mButtonClose.Visibility = Visibility.Hidden;
            }

            else if (DIALOG_OK_CANCEL == dialog)
            {

            }


            InitUI();
        }


        public void SetTitleColor(string titleColor)
        {
            this.TitleColor = titleColor;

            InitUI();
        }


        public void SetBtnStyle(string btnStyle)
        {
            // Lower-cased so that 'Center' or 'LEFT' match InitUI; any value other than right,
            // center or left leaves the earlier alignment as it is.
            this.BtnStyle = btnStyle.ToLower();

            InitUI();
        }

        public void SetBtnOkBgColor(string btnOkBgColor)
        {
            this.BtnOkBgColor = btnOkBgColor;

            InitUI();
        }


        private void InitUI()
        {
            // BrushConverter accepts text such as '#FFFFFF' or a colour name and throws on text it
            // cannot parse, which stops InitUI before the later settings.
            this.mLabelTitle.Foreground = (Brush)new BrushConverter().ConvertFrom(TitleColor);
            this.mButtonConfirm.Background = (Brush)new BrushConverter().ConvertFrom(BtnOkBgColor);
            if (BtnStyle == "right")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Right;
            else if (BtnStyle == "center")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Center;
            else if (BtnStyle == "left")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Left;
        }



        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before the callback runs; Close reports RESULT_CLOSE (2), Cancel 0
            // and Confirm 1, each with the current selGamePath.
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
                this.mIDelegateCallback.Invoke(WindowDialogFile.RESULT_CLOSE, selGamePath);
            }
        }

        private void mButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
                this.mIDelegateCallback.Invoke(WindowDialogFile.RESULT_CANCEL, selGamePath);
            }
        }

        private void mButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
               this.mIDelegateCallback.Invoke(WindowDialogFile.RESULT_OK, selGamePath);
            }
        }


        private void OpenFileButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            // The prompt comes from the application resources, and FindResource throws if the key
            // is absent.
            dialog.Description = System.Windows.Application.Current.FindResource("AdaptTriggerSelectedInstallPath").ToString();
            dialog.ShowNewFolderButton= false;//是否显示文件夹按钮
            dialog.RootFolder = Environment.SpecialFolder.MyComputer;//设置本地根文件夹

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();

            // Only an OK result replaces selGamePath; cancelling the picker keeps the earlier
            // choice.
            if (result==System.Windows.Forms.DialogResult.OK)

            {
                try
                {
                    selGamePath = dialog.SelectedPath;
                    LibCommon.Utils.FLog.d("Select GamePath:" + selGamePath);

                    // The path is saved under section GameConfig, key GamePath, even if the dialog
                    // is later cancelled. If saving fails, the error is logged and reported, and
                    // selGamePath still holds the new path.
                    Common.Config.Local.LocalSetting.getInstance().WriteIni("GameConfig", "GamePath", selGamePath);

                }
                catch (Exception ex)
                {
                    FLog.LogException(ex);
                    Common.Utils.ALiErrLogUtils.SendLogToServer(ex);
                }

            }
        }

        private void mImageClose_MouseEnter(object sender, MouseEventArgs e)
        {
            mImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_close_white.png"));
        }

        private void mImageClose_MouseLeave(object sender, MouseEventArgs e)
        {
            mImageClose.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/icon_close_gray.png"));
        }
    }
}
