/*
 * Sends one packaged command over the transport that ConnectWayGlobal selects and waits for the
 * matching reply; this is the base of the request-reply services. SendMsgCore writes through
 * SendMsgInMode, reads notifications through NotifyInMode and unpacks the first one the protocol
 * matches. SendMsg and TrySendMsg add timer cleanup and retries on top of it. The static
 * ErrorTolerance and the static ack and pulse timers of TimeoutService are shared by every
 * service, so one failing exchange is visible to the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using BLE_SPP;
using BLEServiceController.Options;
using BLEServiceController.Protocol;
using BLEServiceController.Service.Base;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.util;
using LibHID;
using Middleware.Base;

namespace BLEServiceController.Service.BLE;

public abstract class BLEServiceBase : OpenableService
{
    protected ProtocolBase proto;
    protected BLEController controller;
    protected HIDController hid;

    /// <summary>
    /// Static and shared by every service. It counts exchanges since the last matched reply and is
    /// zeroed only on a match; BLEErrorReopenService closes the link once it reaches
    /// MaxErrorReopenCount.
    /// </summary>
    public static int ErrorTolerance { get; set; }

    public BLEServiceBase(ProtocolBase proto, BLEController controller, HIDController hid)
    {
        this.proto = proto;
        this.controller = controller;
        this.hid = hid;
    }


    public void Close()
    {
        controller.Close();
        hid.Close();
    }

    /// <summary>
    /// Only one transport stays open: choosing HID closes the BLE controller first, and choosing
    /// BLE closes HID.
    /// </summary>
    public bool Open()
    {
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            controller.Close();
            return hid.Open();
        }

        hid.Close();
        return controller.Open();
    }

    /// <summary>
    /// A connect way other than BLE or HID returns false without sending. A null msg goes to
    /// Package as is, which is how the services with no payload send their bare command.
    /// </summary>
    public bool SendMsgInMode(byte[]? msg = null)
    {
        // Each send waits 10 ms first, so ten failed TrySendMsg attempts spend at least 100 ms
        // before any reply wait.
        Thread.Sleep(10);
        var packagedMsg = proto.Package(msg);
        return ConnectWayGlobal.ConnectWay switch
        {
            ConnectWayType.BLE => controller.Client.Write(controller.Handle, packagedMsg)
                                  == BLEClient.BLEWriteRet.SUCCESS,
            ConnectWayType.HID => hid.Client.Send(packagedMsg),
            _ => false
        };
    }

    private byte[] NotifyInMode()
    {
        if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
        {
            return hid.Client.NotifiedData(BLEOptions.Inst()
                                                     .SendMsgRetryInterval);
        }

        return controller.Client.NotifiedData(controller.Handle,
                                               proto.CallBackPackageLength(),
                                               BLEOptions.Inst().SendMsgRetryInterval);
    }

    protected byte[]? SendMsgCore(byte[]? msg = null)
    {
        byte[]? unPackagedMsg = null;
        if (!SendMsgInMode(msg))
        {
            StaticLog.Log.Error(this, 0, "发送消息失败");
            return null;
        }

        // The ack timer runs from a successful write until a matching reply stops it. It stays
        // null, and is skipped, until TimeoutService has been opened.
        TimeoutService.AckTimer?.Start();
        try
        {
            // The count is raised before reading, so an empty reply, an unmatched reply or an
            // exception all leave it raised; only the match path reaches the reset below.
            ErrorTolerance += 1;
            var found = false;
            // At most two notifications are read, so one unrelated notification, such as a pulse,
            // can arrive before the reply.
            for (var i = 0; i < 2; i++)
            {
                var callBackMsg = NotifyInMode();
                //如果通知事件没有接收到任何新信息，那么直接返回
                if (callBackMsg.Count() == 0)
                {
                    // This return leaves the ack timer running and ErrorTolerance raised; SendMsg
                    // stops the timer afterwards.
                    return null;
                }

                // Every notification restarts the pulse timeout, matched or not, so replies count
                // as signs of life just as pulses do.
                TimeoutService.PulseTimer?.Stop();
                TimeoutService.PulseTimer?.Start();
                if (proto.IsCmdMatchProto(callBackMsg))
                {
                    found = true;
                    proto.Unpackage(callBackMsg, out unPackagedMsg);
                    TimeoutService.AckTimer?.Stop();
                    break;
                }
            }

            if (!found)
            {
                StaticLog.Log.Error(this, 0, "没有接收到对应cmdId的消息，可能是消息丢失了\n");
                // unPackagedMsg is still null here, so two unmatched notifications read as a
                // failure.
                return unPackagedMsg;
            }


            ErrorTolerance = 0;
        }catch (TimeoutException e)
        {
            StaticLog.Log.Error(this, 0,
                                $"等待BLE设备回执超时，最高等待时间{BLEOptions.Inst().SendMsgRetryInterval}ms\n{e}");
        }
        catch (EndOfStreamException e)
        {
            StaticLog.Log.Error(this, 0, $"读取数据时连接出现问题，可能是连接被强制中断\n{e}");
        }
        catch (Exception e)
        {
            StaticLog.Log.Error(this, 0, $"遭遇未知错误：\n{e}");
        }

        return unPackagedMsg;
    }

    /// <summary>
    /// Stops the ack timer on every return path of SendMsgCore, including the early return on an
    /// empty notification.
    /// </summary>
    protected byte[]? SendMsg(byte[]? msg = null)
    {
        var res = SendMsgCore(msg);
        TimeoutService.AckTimer?.Stop();
        return res;
    }

    /// <summary>
    /// Sends the same message up to maxCount times and succeeds at the first reply whose first byte
    /// ToBool turns to true; a null reply and a false reply both count as failed attempts. For
    /// example, TrySendMsg(10) can make ten full exchanges before returning false, and a maxCount
    /// of 0 sends nothing and returns false.
    /// </summary>
    protected bool TrySendMsg(int maxCount, byte[]? msg = null)
    {
        for (var i = 0; i < maxCount; i++)
        {
            var recvMsg = SendMsg(msg);
            if (recvMsg != null)
            {
                if (recvMsg[0].ToBool())
                {
                    return true;
                }
            }
        }

        if (maxCount < 2)
        {
            TimeoutService.AckTimer?.Stop();
        }

        return false;
    }
}
