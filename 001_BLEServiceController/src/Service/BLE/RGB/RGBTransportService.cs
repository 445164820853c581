/*
 * Sends an RGB effect payload as 15-byte pieces produced by SplitMsg, with no index byte added.
 * Each piece gets a single exchange, and the first one that is not acknowledged stops the
 * transfer.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE;
using Middleware.Base.Struct.RGB;

namespace BLEServiceController.Service.BLE.RGB;

using global::System.Collections.Generic;

using Util;

public class RGBTransportService : BLEServiceBase
{
	public RGBTransportService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
	{
	}
	public bool Run(byte[] msg)
	{
		//循环切割发送代码，
		var splitedMsg = Bytes.SplitMsg(msg, 15);

		//[步骤1.4.3] 依次发送切割后的效果调色数据包后，等待接收手柄发回的通知（ACK）
		for (var i = 0; i < splitedMsg.Count; i++)
		{
			if (!TrySendMsg(1, splitedMsg[i]))
			{
				return false;
			}
		}

		return true;
	}
}
