/*
 * Shows Windows toast notifications with a title line and a text line, built with the
 * Microsoft.Toolkit.Uwp.Notifications builder.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using System;

namespace TorsaRa.Common.Utils
{
    public static class NotificationHelper
    {
        public static void ShowWinError(string title, string message)
        {
            new ToastContentBuilder().AddText(title).AddText(message).Show();
        }
        public static void ShowWinSuccess(string title, string message)
        {
            new ToastContentBuilder().AddText(title).AddText(message).Show();
        }

        public static void Show(string title, string context, string image = null)
        {
            ToastContentBuilder builder = new ToastContentBuilder().AddText(title).AddText(context);

            // Only Show catches a failure to display the toast, writing it to the console;
            // ShowWinError and ShowWinSuccess build the same toast and let exceptions propagate.
            try
            {
                builder.Show();
            }
            catch (Exception e)
            {

                Console.WriteLine(e);
            }
        }
    }
}
