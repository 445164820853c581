/*
 * Opens a URL with the system's default handler on Windows; a null URL, or any other platform,
 * does nothing.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace LibCommon.Utils
{
    public static class Link
    {
        public static void OpenInBrowser(string url)
        {
            if (url == null)
                return;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                Process.Start(new ProcessStartInfo(url)
                {
                    UseShellExecute = true
                });
            }
        }
    }
}
