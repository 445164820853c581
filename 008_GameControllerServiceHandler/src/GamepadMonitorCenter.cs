/*
 * Starts and stops the background service. Start-up opens a local SocketClient, kills leftover mod
 * processes, installs the PS5 driver, starts device monitoring, initializes key mapping and the
 * trigger mod service, and forwards incoming command packets to DataManager.FDGTransData.
 * SendEventMsg and Send do nothing while _client is null, which includes the case where creating
 * it failed. A loop drains the key count queue every five seconds once device info is present.
 * OnStop closes the client and kills DualSenseUdp.
 */
using LibCommon.Model;
using LibCommon.Services;
using LibCommon.Services.Data;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using GameController.ServiceHandler.Service.Protocol;

namespace GameController.ServiceHandler
{
    using GameControllerService.Service;
    using LibCommon.Command;
    using LibCommon.Model.ProtocolModel;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using static LibCommon.Services.SocketClient;

    public class GamepadMonitorCenter
    {

        /// <summary>
        /// Created in OnStart. ReStartModService dereferences it, so OnStart must have run first.
        /// </summary>
        private static GameTriggerModService gameTriggerModService;


        /// <summary>
        /// Null until OnStart constructs it, and it stays null if the constructor throws; every use
        /// goes through the null-conditional operator.
        /// </summary>
        private static SocketClient _client;
        /// <summary>
        /// Event messages use BuildEventMsgCmd, while Send uses BuildMsgCmd; the two differ only in
        /// the builder.
        /// </summary>
        public static void SendEventMsg(string msg)
        {
            byte[] command = DataTransCommandBuilder.BuildEventMsgCmd(msg);
            _client?.Send(command);
        }
        public static void Send(string message)
        {
            byte[] command = DataTransCommandBuilder.BuildMsgCmd(message);
            _client?.Send(command);
        }


        public static void OnStart()
        {
            int sendPort = 7777;
            int range = 1000;
            // Searches upward from 7777 within a range of 1000 for a free port. The client sends
            // on that port and receives on the next one.
            sendPort = SocketClientManager.FindAvailablePort(sendPort, range);

            try
            {
                _client = new SocketClient("127.0.0.1", sendPort, sendPort + 1);
                // The port is written out only after the client is created, so a failed
                // constructor leaves no port recorded.
                SocketClientManager.WritePortToFile(sendPort);

            }
            catch (Exception se)
            {
                FLog.d("SocketClient Exception:" + se.Message + se.StackTrace);
            }
            Task.Run(() =>
            {
                try
                {
                    // Runs on a pool thread so start-up is not blocked; a failure here is only
                    // logged.
                    BELTAZO.DualSenseUdp.KillAllModProcessesBySys();
                }
                catch (Exception e)
                {
                    FLog.d("Kill Mod Exception:" + e.Message + e.StackTrace);
                }
            });

            Task.Run(async () =>
            {
                // Runs for the life of the process. ConsumptListData starts its own task, so the
                // 5-second sleep does not wait for a drain to finish.
                while (true)
                {
                    if (DataManager.UsbDataManager.FDGDeviceInfo != null)
                        ConsumptListData(null);
                    Thread.Sleep(5000);
                }
            });
            try
            {
                Drivers.PS5Driver.Install();
            }
            catch (Exception se)
            {
                FLog.d("PS5Driver Install Exception:" + se.Message);
            }
            Task.Run(async () =>
            {
                // The initDrivers result decides, 10 seconds later, whether DriverInfoService is
                // notified. It is notified only when initDrivers is false, and canWrite() is
                // evaluated at that later time.
                var initDrivers = XBoxFilter.GetInstance().StartMonitor(DataManager.XInputDataManager.GetCurrentInstance().CallbackDataReceive);
                DongleCommand.XInputRestart();
                await Task.Delay(100);
                try
                {
                    GameController.ServiceHandler.ServiceHandler.DeviceService.Start();
                    await Task.Delay(100);
                    // This check only logs; start-up continues either way.
                    if (!XBoxFilter.canWrite() || DataManager.UsbDataManager.gFdgDeviceDic.Count <= 0)
                    {
                        FLog.d("XBoxFilter CanWrite  Restart Service 2:" + XBoxFilter.canWrite());
                    }
                    Task.Delay(10000).ContinueWith(t =>
                    {
                        if (!initDrivers)
                        {
                            DriverInfoService.Notify(XBoxFilter.canWrite());
                        }
                    });
                }
                catch (Exception ex)
                {
                    FLog.d("Device Service exception Message:" + ex.Message);
                    FLog.d("Device Service exception StackTrace:" + ex.StackTrace);
                }
            });
            FLog.d("OBTAROMonitorService Started");
            //按键映射初始化
            VelvoroVkeyMouHelper.Initialize();
            Service.KeyMouDataParse.InitDefaultData();
            //游戏mod监控服务
            gameTriggerModService = new GameTriggerModService();
            gameTriggerModService.Start();

            //监控UI的管理端消息
            _client?.ReceiveData(msg =>
            {

                // Only messages whose Key equals the command prefix value as a decimal string are
                // passed on; all others are ignored.
                if (msg.Key == ((ushort)OBTAROPackageDataPrefix.OBTARO_PACKAGE_COMMAND).ToString())
                {
                    DataManager.FDGTransData.ProcessReceiveData(msg.Body);
                }
            });


        }

        public static void ReStartModService()
        {
            gameTriggerModService.ReStart();
        }

        public static void OnStop()
        {
            FLog.d("OBTAROMonitorService Stoped.");
            _client?.Close();
            //需要杀掉mod进程（如果进程是开的情况下）
            BELTAZO.DualSenseUdp.SetKill();
        }

        /// <summary>
        /// Each call dequeues at most 5000 entries and stops early when the queue is empty.
        /// UpdateCalData runs even when nothing was dequeued. An exception is logged and ends that
        /// pass.
        /// </summary>
        protected static void ConsumptListData(object state)
        {
            Task.Run(() =>
            {
                try
                {
                    for (var i = 0; i < 5000; i++)
                    {
                        if (KeyCountService.RecordQueue.Count <= 0)
                        {
                            break;
                        }
                        var key = KeyCountService.RecordQueue.Dequeue();
                        KeyCountService.GetBytesByString(key);
                    }
                    KeyCountService.UpdateCalData();
                }
                catch (Exception se)
                {
                    FLog.d("发生异常: " + se.Message + "__" + se.StackTrace);
                }
            });
        }
    }
}
