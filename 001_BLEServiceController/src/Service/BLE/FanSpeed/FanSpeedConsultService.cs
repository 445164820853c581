/*
 * Asks the device for its current fan speed and its target fan speed. The reply goes through the
 * explicit FanSpeedConsultStruct conversion. Run copies both values into the shared output.
 */
using BLEServiceController.util;
using Middleware.Base;
using Middleware.Base.Struct.FanSpeed;
using BLEServiceController.Protocol;
namespace BLEServiceController.Service.BLE.FanSpeed;

using BLEServiceController.Service.Base;

using Base;

using Middleware.Base;

using BLEServiceController.Service.BLE;

public class FanSpeedConsultService: BLEServiceBase,RunnableService
{
	public FanSpeedConsultService(ProtocolBase proto, BLEController controller, HIDController hid) : base(proto, controller, hid)
	{
	}
	
	
	/// <summary>
	/// 查看手环中保存的当前风速以及将要工作的目标风速
	/// </summary>
	/// <param name="current_speed">返回当前的风速</param>
	/// <param name="target_speed">返回将要工作的风速，例如此时风速已经到达最大值，那么target_speed和current_speed就相同了</param>
	/// <returns>true：执行成功，数据保存在current_speed和target_speed里，false：执行失败，current_speed和target_speed数据不合法</returns>
	public bool ConsultFanSpeed( out ushort current_speed,out ushort target_speed)
	{
		StaticLog.Log.Info(this,0,$"-> runing FanSpeedConsultService");

		// Both outputs are zeroed first, so a failed exchange returns false with 0 and 0 rather
		// than values from earlier calls.
		current_speed = 0;
		target_speed = 0;
		var recvMsg = SendMsg();
		if (recvMsg is null)
		{
			return false;
		}

		var data = (FanSpeedConsultStruct)recvMsg;
		current_speed = data.CurrentSpeed;
		target_speed = data.TargetSpeed;
		return true;
	}
	/// <summary>
	/// The speeds are written even when the query fails, so a failure overwrites earlier values in
	/// the output with zeros.
	/// </summary>
	public bool Run(ref Middleware.Base.OutputCollection output)
	{
		var current_speed=(ushort)0;
		var target_speed=(ushort)0;
		var ret= ConsultFanSpeed(out current_speed, out target_speed);
		output.FanSpeedConsultResult.CurrentSpeed=current_speed;
		output.FanSpeedConsultResult.TargetSpeed=target_speed;
		return ret;
	}
}
