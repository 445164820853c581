/*
 * Shows a modal dialog with a single button, owned by the main window.
 */
using TorsaRa.Views.Dialog.Windwos;
using LibCommon.Common.Delegate;
using System.Windows;

namespace TorsaRa.Common.Utils
{
    class WindowDialogHelper
    {

        public static void ShowDialog(string Title, string content, string okButton)
        {
            // Dispatcher.Invoke runs the dialog on the UI thread and blocks the calling thread
            // until the modal dialog closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The shared isShow flag is set before the dialog opens.
                WindowDialogCallback.isShow = true;
                var Title1 = Title;
                var desStr1 = content;
                var okButton1 = okButton;
                var cancelButton1 = "";
                var dialogType1 = 1;
                var iDialog = new WindowDialogCommon(dialogType1, Title1, desStr1, okButton1, cancelButton1, SIDialogCallBack);
                iDialog.Owner = Application.Current.MainWindow;
                iDialog.ShowDialog();
            });
        }
        /// <summary>
        /// Receives the dialog's result; both 1 and 0 are ignored.
        /// </summary>
        public static void SIDialogCallBack(int res)
        {
            if (res == 1)
            {
            }
            if (res == 0)
            {

            }
        }
    }
}
