/*
 * Shows a general message dialog with Confirm, Cancel and a title close button. Each button closes
 * the window and then passes only a result code to an optional callback. The constructor fills in
 * the texts and chooses the visible buttons. The Set methods store a title colour, a title image
 * path, a button alignment or a confirm colour, then rerun InitUI so the dialog updates at once.
 * Here DIALOG_OK_FORCE hides only Cancel, so it looks the same as DIALOG_OK.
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
    /// WindowDialogTitleImage.xaml 的交互逻辑
    /// </summary>
    public partial class WindowDialogCommon : Window
    {
        private LibCommon.Common.Delegate.IDelegateCallback mIDelegateCallback;

        public const string ResPrefixPro = "pack://application:,,,/Assets/Resources";

        public const int DIALOG_OK = 0;
        public const int DIALOG_OK_FORCE = 1;
        public const int DIALOG_OK_CANCEL = 2;

        public const int RESULT_OK = 1;
        public const int RESULT_CANCEL = 0;
        public const int RESULT_CLOSE = 2;

        public bool isApplicationActive = false;

        /// <summary>
        /// Stays null until SetTitleImage is called; while it is null, InitUI leaves the image as
        /// the XAML set it.
        /// </summary>
        public string TitleImage { get; private set; }

        public string TitleColor = "#FFFFFF";
        public string BtnStyle = "right";
        public string BtnOkBgColor = "#0074ff";

        /// <summary>
        /// Any dialog value other than DIALOG_OK or DIALOG_OK_FORCE keeps all buttons, the same as
        /// DIALOG_OK_CANCEL.
        /// </summary>
        public WindowDialogCommon(int dialog, string title, string content, String strOk, String strCancel, LibCommon.Common.Delegate.IDelegateCallback iDelegateCallback)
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


        public void SetTitleImage(string titleImage)
        {
            this.TitleImage = titleImage;

            InitUI();
        }


        public void SetBtnStyle(string btnStyle)
        {
            // Lower-cased so mixed-case values match InitUI; a null argument throws here before
            // any field changes.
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
            this.mLabelTitle.Foreground = (Brush)new BrushConverter().ConvertFrom(TitleColor);
            if (this.TitleImage is not null)
            {
                // An exception while building the image, such as from a malformed URI, is logged
                // and sent to the server log. InitUI then goes on to set the button colour and
                // alignment.
                try
                {
                    mTitleImage.Source = new BitmapImage(new Uri(ResPrefixPro + TitleImage));
                }
                catch (Exception e)
                {
                    FLog.LogException(e);
                    Common.Utils.ALiErrLogUtils.SendLogToServer(e); ;
                }

            }
            this.mButtonConfirm.Background = (Brush)new BrushConverter().ConvertFrom(BtnOkBgColor);
            // An unknown style keeps the alignment from an earlier call or from the XAML.
            if (BtnStyle == "right")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Right;
            else if (BtnStyle == "center")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Center;
            else if (BtnStyle == "left")
                this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Left;
        }


        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The window closes before the callback runs. The callback receives RESULT_CLOSE (2)
            // here; Cancel sends 0 and Confirm sends 1.
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
                this.mIDelegateCallback.Invoke(WindowDialogCommon.RESULT_CLOSE);
            }
        }


        private void mButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
                this.mIDelegateCallback.Invoke(WindowDialogCommon.RESULT_CANCEL);
            }
        }

        private void mButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            if (this.mIDelegateCallback is not null)
            {
                this.mIDelegateCallback.Invoke(WindowDialogCommon.RESULT_OK);
            }
        }

        private void mImageClose_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void mImageClose_MouseLeave(object sender, MouseEventArgs e)
        {
        }
    }
}
