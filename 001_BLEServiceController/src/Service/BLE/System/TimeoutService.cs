using BLEServiceController.util;
using Middleware.Base;
using static Util.Bytes;
namespace BLEServiceController.Service.BLE.System;

using global::System.Timers;

using Base;

using Util;
using BLEServiceController.Protocol;


/// <summary>
/// Holds static ack and pulse timers used by BLEServiceBase; either expiring closes both
/// transports.
/// </summary>
class TimeoutService : BLEPulseServiceBase,OpenableService
{
    public static TimeOutCounter? AckTimer;

    public static TimeOutCounter? PulseTimer;
    
    /// <summary>
    /// Milliseconds without a matching reply before a forced disconnect.
    /// </summary>
    const int AckTimeoutPadding = 3000;

    /// <summary>
    /// Milliseconds without any pulse or reply before a forced disconnect.
    /// </summary>
    const int PulseTimeoutPadding = 2500;

    public BLEController controller;
    public HIDController hid;
    public void Close()
    {
        // Stopped first: a dropped timer still fires and would close the link opened next.
        // Nulling the timers disables all timeout checks through the null-conditional calls
        // elsewhere.
        AckTimer?.Stop();
        PulseTimer?.Stop();
        AckTimer = null;
        PulseTimer = null;
    }

    public bool Enabled()
    {
        return AckTimer != null && PulseTimer != null;
    }

    public TimeoutService(BLEController controller, OutputCollection outputCollection, HIDController hid) : base(
        controller, outputCollection, hid)
    {
        this.controller = controller;
        this.hid = hid;
    }

    public new  bool Open()
    {
        // New timers replace any existing ones on each Open; the old ones are stopped first.
        Close();
        AckTimer = new TimeOutCounter(AckTimeoutPadding);
        PulseTimer = new TimeOutCounter(PulseTimeoutPadding);
        AckTimer.AddEvent(AckCallBack);
        PulseTimer.AddEvent(PulseCallBack);
        return base.Open();
    }

    void TimeoutCallback()
    {
        // Both transports are closed whichever one is active.
        controller.Close();
        hid.Close();
        PulseTimer?.Stop();
        AckTimer?.Stop();
    }

    void AckCallBack(object? sender, ElapsedEventArgs e)
    {
        StaticLog.Log.Error(this, 0, $"Didn't get any Ack in : {AckTimeoutPadding} ms");
        TimeoutCallback();
    }

    void PulseCallBack(object? sender, ElapsedEventArgs e)
    {
        StaticLog.Log.Error(this, 0, $"Didn't get any Pulse in : {PulseTimeoutPadding} ms");
        TimeoutCallback();
    }

    /// <summary>
    /// Any pulse packet restarts the pulse countdown.
    /// </summary>
    protected override void ServiceCallBack(byte[] msg)
    {
        PulseTimer?.Stop();
        PulseTimer?.Start();
    }
}
