/*
 * Turns the RGB lighting on by sending payload 1 once and ignoring its reply. Success is then
 * judged by asking the injected consult service whether the lighting is on.
 */
using Middleware.Base;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.RGB;

using Base;
using BLEServiceController.Service.BLE;

class RGBSetOnService : BLEServiceBase, RunnableService
{
	RGBConsultIsOnService consult;

	public RGBSetOnService(ProtocolBase proto, BLEController controller, HIDController hid, RGBConsultIsOnService consult) : base(proto, controller, hid)
	{
		this.consult = consult;
	}

	public bool Run(ref Middleware.Base.OutputCollection output)
	{
		var msg = new byte[] { 1 };
		SendMsg(msg);

		return consult.IsRGBOn();
	}
}
