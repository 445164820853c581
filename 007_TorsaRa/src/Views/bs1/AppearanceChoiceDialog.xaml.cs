/*
 * A window that lets the user pick between two radio options, tracked as IpType 0 or 1, and report
 * that choice back to the caller. The constructor chooses which buttons show, stores the callback
 * and calls InitUI. The public setters call InitUI again to apply the title colour, the
 * confirm-button colour and the button alignment. The radio handlers keep IpType in step with the
 * selection. Each of the three button handlers closes the window and then passes a result code
 * plus the current IpType to the callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LibCommon.Common.Delegate;

namespace TorsaRa.Views.bs1
{
    /// <summary>
    /// AppearanceChoiceDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AppearanceChoiceDialog : Window
    {
        /// <summary>
        /// Optional: every button handler checks it for null, so a dialog built without a callback
        /// just closes.
        /// </summary>
        private IDelegateCallbackValueTwo mIDelegateCallback;
        /// <summary>
        /// Layout modes for the constructor's dialog argument. Any other value leaves the buttons
        /// as the XAML declares them.
        /// </summary>
        public const int DIALOG_OK = 0;
        public const int DIALOG_OK_FORCE = 1;
        public const int DIALOG_OK_CANCEL = 2;

        /// <summary>
        /// Result codes sent as the callback's first value. The second value is always IpType.
        /// </summary>
        public const int RESULT_OK = 1;
        public const int RESULT_CANCEL = 0;
        public const int RESULT_CLOSE = 2;
        public bool isApplicationActive;

        private int IpType { get; set; }

        public AppearanceChoiceDialog(int dialog, string title, int[] content, int IpType,
            IDelegateCallbackValueTwo iDelegateCallback)
        {
            InitializeComponent();
            this.mLabelTitle.Content = title;
            mIDelegateCallback = iDelegateCallback;
            this.IpType = IpType;
            // DIALOG_OK hides cancel, DIALOG_OK_FORCE also shows the close button, and
            // DIALOG_OK_CANCEL keeps the XAML defaults.
            if (dialog == DIALOG_OK)
            {
                this.mButtonCancel.Visibility = Visibility.Hidden;
            }
            else if (dialog == DIALOG_OK_FORCE)
            {
                this.mButtonCancel.Visibility = Visibility.Hidden;
                this.mButtonClose.Visibility = Visibility.Visible;
            }
            else if (dialog == DIALOG_OK_CANCEL)
            {
            }

            // Field initializers run before this body, so InitUI sees the default white title,
            // blue confirm button and right alignment here.
            InitUI();
        }

        public string TitleColor = "#FFFFFF";
        public string BtnStyle = "right";
        public string BtnOkBgColor = "#0074ff";

        public void SetTitleColor(string titleColor)
        {
            this.TitleColor = titleColor;
            InitUI();
        }

        public void SetBtnStyle(string btnStyle)
        {
            // Lowercased so that, for example, "Center" matches "center" in InitUI. Unknown styles
            // leave the alignment unchanged.
            BtnStyle = btnStyle.ToLower();
            InitUI();
        }

        public void SetBtnOkBgColor(string btnOkBgColor)
        {
            this.BtnOkBgColor = btnOkBgColor;
            InitUI();
        }

        private void InitUI()
        {
            // Every setter re-runs this, so the radio buttons are reset from IpType, which the
            // Checked handlers keep current. A value other than 0 or 1 checks neither button.
            this.mRadioButtonStandard.IsChecked = IpType == 0;
            this.mRadioButtonEva.IsChecked = IpType == 1;
            // Colour strings go through BrushConverter, so they take WPF colour formats such as
            // "#0074ff" or named colours.
            this.mLabelTitle.Foreground = (Brush)new BrushConverter().ConvertFrom(TitleColor);
            this.mButtonConfirm.Background = (Brush)new BrushConverter().ConvertFrom(BtnOkBgColor);
            if (BtnStyle == "right") this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Right;
            else if (BtnStyle == "center") this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Center;
            else if (BtnStyle == "left") this.mButtonBox.HorizontalAlignment = HorizontalAlignment.Left;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // The window closes first and then the result is reported. The callback receives the
            // IpType selected at the moment of the click.
            this.Close();
            if (mIDelegateCallback != null) mIDelegateCallback.Invoke(RESULT_CLOSE, IpType);
        }

        private void mButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            if (mIDelegateCallback != null) mIDelegateCallback.Invoke(RESULT_CANCEL, IpType);
        }

        private void mButtonConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            if (mIDelegateCallback != null) mIDelegateCallback.Invoke(RESULT_OK, IpType);
        }


        private void mImageClose_MouseEnter(object sender, MouseEventArgs e)
        {
            mImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("pack://application:,,,/Resources/icon_close_white.png"));
        }

        private void mImageClose_MouseLeave(object sender, MouseEventArgs e)
        {
            mImageClose.Source = new System.Windows.Media.Imaging.BitmapImage(
                new Uri("pack://application:,,,/Resources/icon_close_gray.png"));
        }


        private void MRadioButtonStandard_OnChecked(object sender, RoutedEventArgs e)
        {
            IpType = 0;
        }

        private void MRadioButtonEva_OnChecked(object sender, RoutedEventArgs e)
        {
            IpType = 1;
        }
    }
}
