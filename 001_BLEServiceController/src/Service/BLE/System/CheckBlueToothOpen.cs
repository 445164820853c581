/*
 * Reports whether the Bluetooth adapter is on through the BLE client. Open does nothing and
 * returns true, and Run always succeeds.
 */
using Middleware.Base;
using BLEServiceController.Service.Base;
namespace BLEServiceController.Service.BLE.System;

class CheckBlueToothOpen : OpenableService, RunnableService
{
	BLEController controller;

	public CheckBlueToothOpen(BLEController controller)
	{
		this.controller = controller;
	}
	public void Close()
	{
		controller.Close();
	}

	public bool Open()
	{
		return true;
	}

	public bool Run(ref Middleware.Base.OutputCollection output)
	{
		output.IsBlueToothOpen = controller.Client.IsBlueToothOpened();
		return true;
	}
}
