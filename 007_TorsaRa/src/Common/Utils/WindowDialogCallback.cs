namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Callbacks of the common dialogs. isShow keeps a second common dialog from opening while one
    /// is up; the callbacks clear it when their dialog closes.
    /// </summary>
    public class WindowDialogCallback
    {
        public static bool isShow = false;

        public static void SIDialogCallBack(int res)
        {
            isShow = false;
        }

        public static void DialogCallback(int res)
        {
            isShow = false;
        }

        /// <summary>
        /// OK stops the input remapping services that clash with the pad's driver.
        /// </summary>
        public static void ConfirmCloseServie(int res)
        {
            isShow = false;
            if (res == 1)
            {
                WindowsServiceHelper.StopService("rwsdsvc");
                WindowsServiceHelper.StopService("reWASDService");
            }
        }
    }
}
