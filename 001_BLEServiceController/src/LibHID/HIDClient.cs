/*
 * Opens the first HID device matched by product name or by vendor/product id pair, writes frames
 * to it as output reports and reads input reports on a background thread. The stream field marks
 * the link as open, and the reader thread runs only while that field still holds its own stream.
 * The reader passes pulse frames to PulseCallBack; any other frame is stored in notifiedData and
 * sets the replied event, which NotifiedData waits on. Open must succeed before Send or
 * NotifiedData do anything, and Send clears the event before each write so that the wait that
 * follows returns a reply that came after the write.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HidSharp;
using Util.LevelLogger;

namespace LibHID
{
    /// <summary>
    /// USB HID link to the cooler, with the same frames as the BLE link (5A A5 cmd len payload sum).
    /// Replies wake NotifiedData; pulse frames (byte 2 == 0xEF) go to PulseCallBack.
    /// </summary>
    public class HIDClient
    {
        /// <summary>
        /// Device ids and product names, as in 008's HIDOptions.
        /// </summary>
        static readonly string[] MatchProductNames = { "Lannomex BS2 Pro", "Lannomex BS2", "Lannomex BS1" };
        static readonly int[] SupportVids = { 0x37D7 };
        static readonly int[] SupportPids = { 0x1001, 0x1002 };

        public delegate void HIDPulseCallBack(byte[] msg);

        /// <summary>
        /// Created on the first GetInstance call; the private constructor leaves this as the only
        /// way to get an instance.
        /// </summary>
        private static HIDClient? _inst = null;
        public static HIDClient GetInstance()
        {
            if (_inst == null)
            {
                _inst = new HIDClient();
            }
            return _inst;
        }

        private Logger? log = null;
        public Logger Log
        {
            get
            {
                if (log == null)
                {
                    log = new Logger();
                }
                return log;
            }
            set
            {
                log = value;
            }
        }

        /// <summary>
        /// Starts as a no-op so ReadLoop can call it without a null check.
        /// </summary>
        public HIDPulseCallBack PulseCallBack = new HIDPulseCallBack((msg) => { });
        public string DeviceName { get; private set; } = string.Empty;

        private HidDevice? device;
        private HidStream? stream;
        private byte[] notifiedData = new byte[0];
        private readonly AutoResetEvent replied = new AutoResetEvent(false);

        private HIDClient()
        {
        }

        private HidDevice? FindDevice(out string name)
        {
            name = string.Empty;
            try
            {
                foreach (var item in DeviceList.Local.GetHidDevices())
                {
                    string productName;
                    try
                    {
                        productName = item.GetProductName();
                    }
                    catch (Exception)
                    {
                        // A device whose name cannot be read is skipped, even when its ids match.
                        continue;
                    }
                    // The first device matching by name, or by both vendor and product id, wins.
                    if (MatchProductNames.Contains(productName) ||
                        (SupportVids.Contains(item.VendorID) && SupportPids.Contains(item.ProductID)))
                    {
                        // Named as GetRssiService and 008's PID map know the BS2 Pro.
                        name = productName == "Lannomex BS2 Pro" ? "Lannomex BS2Pro" : productName;
                        return item;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn(this, $"HID enumeration failed: {e.Message}");
            }
            return null;
        }

        public bool HasTargetDevice()
        {
            var found = FindDevice(out var name) != null;
            if (found)
            {
                Log.Info(this, $"HasTargetDevice deviceName: {name}");
            }
            return found;
        }

        public bool IsConnected()
        {
            return stream != null;
        }

        public bool Open()
        {
            if (IsConnected())
            {
                return true;
            }
            var d = FindDevice(out var name);
            if (d == null || !d.TryOpen(out HidStream s))
            {
                return false;
            }
            device = d;
            stream = s;
            DeviceName = name;
            // The reader blocks until a report arrives; Close ends it by disposing the stream,
            // which makes Read throw.
            stream.ReadTimeout = Timeout.Infinite;
            // The thread keeps its own stream, so a thread left from an earlier Open stops once a
            // new stream replaces it.
            var reader = new Thread(() => ReadLoop(s));
            reader.IsBackground = true;
            reader.Start();
            Log.Info(this, $"HID Opened Device name: {name}");
            return true;
        }

        public void Close()
        {
            var s = stream;
            // Clearing the field before disposing makes ReadLoop's catch see a different stream,
            // so it neither logs a loss nor closes a second time.
            stream = null;
            device = null;
            DeviceName = string.Empty;
            if (s != null)
            {
                s.Dispose();
                // Wakes any caller blocked in NotifiedData, which then finds the link closed and
                // throws EndOfStreamException.
                replied.Set();
            }
        }

        /// <summary>
        /// Sends one output report: report id 0, then the frame.
        /// </summary>
        public bool Send(byte[] msg)
        {
            var s = stream;
            var d = device;
            if (s == null || d == null)
            {
                return false;
            }
            try
            {
                // With a 64-byte maximum and a 6-byte frame, the report is 64 bytes: byte 0 is
                // report id 0, bytes 1-6 hold the frame and the rest are zero.
                var report = new byte[Math.Max(d.GetMaxOutputReportLength(), msg.Length + 1)];
                Buffer.BlockCopy(msg, 0, report, 1, msg.Length);
                // Clears a reply left from an earlier exchange so the next wait does not return
                // it.
                replied.Reset();
                s.Write(report);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(this, $"HID write failed: {e.Message}");
                Close();
                return false;
            }
        }

        /// <summary>
        /// Blocks until a reply arrives. Throws TimeoutException when none comes in timeOut ms and
        /// EndOfStreamException when the link is or gets closed.
        /// </summary>
        public byte[] NotifiedData(int timeOut = -1)
        {
            if (!IsConnected())
            {
                throw new EndOfStreamException();
            }
            if (!replied.WaitOne(timeOut))
            {
                throw new TimeoutException();
            }
            // Checked again because Close sets the event to wake waiters.
            if (!IsConnected())
            {
                throw new EndOfStreamException();
            }
            // The last stored frame; a later reply can replace it before the caller reads it.
            return notifiedData;
        }

        private void ReadLoop(HidStream s)
        {
            try
            {
                while (stream == s)
                {
                    var report = s.Read();
                    // Drops the report id byte.
                    var frame = report.Skip(1).ToArray();
                    // Frames shorter than 4 bytes are dropped.
                    if (frame.Length < 4)
                    {
                        continue;
                    }
                    // Pulse frames do not wake a waiter.
                    if (frame[2] == 0xef)
                    {
                        PulseCallBack(frame);
                        continue;
                    }
                    notifiedData = frame;
                    replied.Set();
                }
            }
            catch (Exception)
            {
                // Only a failure on the current stream counts as a lost device; after Close the
                // field is null, so nothing is logged.
                if (stream == s)
                {
                    Log.Warn(this, "HID device lost");
                    Close();
                }
            }
        }
    }
}
