/*
 * Sends an RGB order payload in numbered packets. The payload is split into 10-byte chunks with
 * SplitMsg, and each chunk becomes an 11-byte packet that starts with its index. Each packet must
 * be acknowledged before the next one is sent.
 */
using BLEServiceController.util;
using Middleware.Base;
namespace BLEServiceController.Service.BLE.RGB;

using global::System;
using global::System.Collections.Generic;

using Base;

using Middleware.Base;

using Util;
using BLEServiceController.Protocol;

public class RGBTransportOrderService : BLEServiceBase
{
    /// <summary>
    /// Serves both as the chunk size and as the retry count for each packet.
    /// </summary>
    const int MaxByteLength = 10;
    
    public RGBTransportOrderService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
    {
    }

    public bool Run(byte[] msg)
    {
        var splitedMsg = Bytes.SplitMsg(msg, MaxByteLength);
        for (var i = 0; i < splitedMsg.Count; i++)
        {
            // The first packet that fails after its retries aborts the transfer; the packets
            // already sent are not resent or undone.
            if (!TrySendMsg(MaxByteLength, BuildOrderMsg(splitedMsg[i], MaxByteLength, i)))
            {
                return false;
            }
            
            // The log shows the raw chunk, not the packet with its index byte.
            StaticLog.Log.Info(this, 0, $"pack[{i}]: {BitConverter.ToString(splitedMsg[i])}");
        }

        return true;
    }

    /// <summary>
    /// Builds targetLength + 1 bytes: byte 0 is the order index and the chunk follows, zero-padded.
    /// For example, chunk AA BB CC with order 2 gives 02 AA BB CC 00 00 00 00 00 00 00. A chunk
    /// longer than targetLength throws, and the index is cast to byte, so order 256 is written as
    /// 0.
    /// </summary>
    static byte[] BuildOrderMsg(IReadOnlyList<byte> origin, int targetLength, int order)
    {
        if (origin.Count > targetLength)
        {
            throw new IndexOutOfRangeException();
        }

        var position = 0;
        var result = new byte[targetLength + 1];
        result[0] = (byte)order;
        for (var i = 1; i < targetLength + 1; i++)
        {
            if (position < origin.Count)
            {
                result[i] = origin[position];
                position += 1;
            }
            else
            {
                result[i] = 0;
            }
        }

        return result;
    }
}
