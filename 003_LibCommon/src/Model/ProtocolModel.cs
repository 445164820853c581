/*
 * Report wraps a report ID and its byte array as event arguments, keeping the array reference
 * without copying it. StateObject groups a report ID, a 32-byte buffer and a HidSharp DeviceStream
 * that is null until set.
 */
using System;
using HidSharp;

namespace LibCommon.Model
{
    public class Report : EventArgs
    {
        public byte reportID;
        public byte[] reportBuff;

        public Report(byte id, byte[] arrayBuff)
        {
            reportID = id;
            reportBuff = arrayBuff;
        }
    }

    public class StateObject
    {
        public byte reportId;
        public const int BUFFSIZE = 32;
        public byte[] buffer = new byte[BUFFSIZE];
        public DeviceStream hidStream = null;
    }
}
