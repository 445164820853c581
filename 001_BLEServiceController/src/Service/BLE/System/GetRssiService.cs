/*
 * Reads the signal strength and, for an open and connected device, its advertised name, which it
 * maps to a device type. This service sends no protocol command; it queries the clients directly.
 */
using Middleware.Base;
using BLEServiceController.Service.Base;
using BLEServiceController.util;
using static BLE_SPP.BLEClient;
using static  LibHID.HIDClient;
using static  BLEServiceController.Service.Base.ConnectWayGlobal;
namespace BLEServiceController.Service.BLE.System;

/// <summary>
/// 它提供一个服务用来向手环构造一个请求，用来询问其中保存的蓝牙信号强度
/// </summary>
public class GetRssiService : OpenableService, RunnableService
{
	private BLEController controller;
	HIDController hid;
	public GetRssiService(BLEController controller, HIDController hid)
	{
		this.controller = controller;
		this.hid = hid;
	}

	public void Close()
	{
		controller.Close();
		hid.Close();
	}

	public bool Open()
	{
		if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
		{
			return hid.Open();
		}

		return controller.Open();
	}

	public bool Run(ref Middleware.Base.OutputCollection output)
	{
		// The signal strength always comes from the BLE client and its handle, even when HID is
		// the selected transport.
		output.Rssi = controller.Client.Rssi(controller.Handle);
		StaticLog.Log.Info(this, 0, $"获取平均Rssi: {output.Rssi}");
		// Both flags come from earlier services, such as the open-status pulse and
		// CheckBLEConnect, so the name is read only after those have run.
		if (output.IsDeviceOpen && output.IsDeviceConnected)
		{
			string name;
			if (ConnectWayGlobal.ConnectWay == ConnectWayType.BLE)
			{
				name = controller.Client.DeviceName(controller.Handle);
			}
			else
			{
				name =  hid.Client.DeviceName;
			}
			StaticLog.Log.Info(this, 0, "GetRssiService deviceName: "+ name);
			// The name is lowercased before matching, so the match ignores case. A name that
			// matches none of the cases leaves the device type unchanged.
			switch (name.ToLower())
			{
				case "lannomex bs1":
					output.ConnectBLEDeviceType = Middleware.Base.TestBLEDeviceType.BS1;
					break;
				case "lannomex bs2":
					output.ConnectBLEDeviceType = Middleware.Base.TestBLEDeviceType.BS2;
					break;
				case "lannomex bs2pro":
					output.ConnectBLEDeviceType = Middleware.Base.TestBLEDeviceType.BS2Pro;
					break;
			}
		}

		return true;
	}
}
