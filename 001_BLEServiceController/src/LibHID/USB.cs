using System;
using System.Collections.Generic;
using System.Management;

namespace LibHID
{
    /// <summary>
    /// Watches USB insert and remove events through WMI. Where WMI is not there (any system but
    /// Windows), it watches nothing.
    /// </summary>
    public class USB
    {
        private readonly List<ManagementEventWatcher> watchers = new List<ManagementEventWatcher>();

        /// <summary>
        /// Polls every interval; a new call replaces the watchers of the last one.
        /// </summary>
        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            RemoveUSBEventWatcher();
            try
            {
                const string condition = "TargetInstance ISA 'Win32_USBControllerDevice'";
                var insert = new ManagementEventWatcher(new WqlEventQuery("__InstanceCreationEvent", withinInterval, condition));
                watchers.Add(insert);
                insert.EventArrived += usbInsertHandler;
                insert.Start();
                var remove = new ManagementEventWatcher(new WqlEventQuery("__InstanceDeletionEvent", withinInterval, condition));
                watchers.Add(remove);
                remove.EventArrived += usbRemoveHandler;
                remove.Start();
                return true;
            }
            catch (Exception)
            {
                RemoveUSBEventWatcher();
                return false;
            }
        }

        public void RemoveUSBEventWatcher()
        {
            foreach (var w in watchers)
            {
                try
                {
                    w.Stop();
                    w.Dispose();
                }
                catch (Exception) { }
            }
            watchers.Clear();
        }
    }
}
