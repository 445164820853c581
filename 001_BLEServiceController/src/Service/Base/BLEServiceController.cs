/*
 * Holds every service in one registry and tracks whether the device is reached over BLE or USB
 * HID. AddService files each service by type, adds configurable ones to the config list, and adds
 * runnable ones to the dictionary itself under their type name, which is how Run<T> and Service<T>
 * find them. Open first picks the connection mode from whether the HID client sees its target
 * device and starts a USB watcher. It then opens every service except the two controllers. USB
 * insert and remove events switch the global mode, and any actual mode change closes all services.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using BLEServiceController.Service.BLE.Debug;
using BLEServiceController.Service.BLE.FanSpeed;
using BLEServiceController.Service.BLE;
using BLEServiceController.Protocol;
using BLEServiceController.util;

using Middleware.Base;
using Util.LevelLogger;
using LibHID;
using System.Management;

namespace BLEServiceController.Service.Base
{
    public class ConnectWayGlobal
    {
        /// <summary>
        /// Static, so a mode set through one collection instance is seen by every other instance.
        /// </summary>
        public static ConnectWayType ConnectWay { get; set; }
    }

    /// <summary>
    /// 服务集合类
    /// 添加新服务后在构造函数中注册即可
    /// </summary>
    public abstract class ServiceCollection: Dictionary<string, RunnableService>, OpenableService, ConfigurableService
    {
        /// <summary>
        /// 断开连接回调
        /// 用于实现BLE, HID相互切换
        /// </summary>
        protected abstract void BeforeClose();
        /// <summary>
        /// BeforeClose runs before any service is closed; unlike Open, this loop also closes both
        /// controllers.
        /// </summary>
        public void Close()
        {
            BeforeClose();
            foreach (var s in allServices.Values)
            {
                s.Close();
            }
        }

        /// <summary>
        /// Close also runs when the collection is finalized.
        /// </summary>
        ~ServiceCollection()
        {
            Close();
        }

        /// <summary>
        /// Every configurable service is configured even after one fails; the result is false if
        /// any failed, and each failure is logged with its type.
        /// </summary>
        public bool Config(ref InputCollection config)
        {
            var flag = true;
            foreach (var s in configServices)
            {
                var succ = s.Config(ref config);

                if (!succ)
                {
                    StaticLog.Log.Error(this, 0, $"Config failed: {s.GetType()}");
                    flag = false;
                }
            }
            return flag;
        }

        public void ResetConfig()
        {
            StaticLog.Log.Info(this, 0, $"reset configs");
            foreach (var s in configServices)
            {
                s.ResetConfig();
            }
        }

        /// <summary>
        /// Lookup uses T's simple type name, the same key AddService uses. An unregistered T throws
        /// KeyNotFoundException from the indexer, and the service's boolean result is discarded.
        /// </summary>
        public void Run<T>(ref OutputCollection output) where T : RunnableService
        {
            this[typeof(T).Name].Run(ref output); 
        }

        /// <summary>
        /// 打开服务
        /// </summary>
        /// <returns>是否打开</returns>
        public bool Open()
        {
            StaticLog.Log.Info(this, 0, "Open All Services");
            // The mode is chosen before the loop, so services opened afterwards see
            // ConnectWayGlobal already set. Each Open call also registers the USB event handlers
            // again.
            InitConnectWay();
            foreach (var s in allServices.Values)
            {
                // The first failure stops the loop and returns false, and services opened before
                // it stay open.
                if (s is not BLEController && s is not BLEServiceController.Service.BLE.HIDController)
                {
                    var rs = s.Open();
                    if (!rs)
                    {
                        StaticLog.Log.Error(this, 0,$"Open failed: {s.GetType()}");
                        Console.WriteLine($"Open failed: {s.GetType()}");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 添加服务
        /// </summary>
        /// <param name="s">服务</param>
        protected void AddService(OpenableService s)
        {
            // Dictionary.Add throws on a second service of the same type, and the same applies to
            // the runnable name key below, so each type can be registered only once.
            allServices.Add(s.GetType(), s);

            if (s is ConfigurableService )
            {
                configServices.Add((ConfigurableService)s);
            }

            if (s is RunnableService)
            {
                Add(s.GetType().Name, (RunnableService)s);
            }
        }

        /// <summary>
        /// 获取服务
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <returns>具体服务对象</returns>
        protected T Service<T>() where T : OpenableService
        {
            // Throws KeyNotFoundException for an unregistered type; Exist<T> can be checked first
            // when a service may be absent.
            return (T)allServices[typeof(T)];
        }

        /// <summary>
        /// 判断服务是否注册
        /// </summary>
        /// <typeparam name="T">服务类型</typeparam>
        /// <returns>已注册true 未注册false</returns>
        protected bool Exist<T>() where T : OpenableService
        {
            return allServices.ContainsKey(typeof(T));
        }

        /// <summary>
        /// 日志类
        /// </summary>
        public Logger Log
        {
            // Forwards to the shared StaticLog, so setting it replaces the logger for every user
            // of StaticLog.
            get {
                return StaticLog.Log;
            }
            set
            {
                StaticLog.Log = value;
            }
        }

        protected List<ConfigurableService> configServices = new List<ConfigurableService>();
        protected Dictionary<Type, OpenableService> allServices = new Dictionary<Type, OpenableService>();
        USB USBWatcher = new USB();

        public void ChangeConnectMode(ConnectWayType mode)
        {
            StaticLog.Log.Info(this, 0, $"Switch to: {mode}");
            // The link is shared by every factory: the services are closed only when the mode
            // changes. Nothing is reopened here.
            if (ConnectWayGlobal.ConnectWay != mode) Close();
            ConnectWayGlobal.ConnectWay = mode;
        }

        void HandleUsbManager()
        {
            USBWatcher.AddUSBEventWatcher(USBEventHandler, USBRemoveEventHandler, new TimeSpan(0, 0, 3));
        }

        void USBEventHandler(object sender, EventArrivedEventArgs e)
        {
            StaticLog.Log.Info(this, 0, "Detected USB Inserted");
            // Insert events are ignored while already in HID mode.
            if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID)
            {
                StaticLog.Log.Info(this, 0, "Already Connect by HID");
                return;
            }
            var client = Service<BLEServiceController.Service.BLE.HIDController>().Client;
            // Up to three attempts, back to back with no pause. The mode switches to HID only when
            // the client both opens and reports a connection; otherwise the mode is left as it was
            // and a warning is logged.
            for(int i = 0; i < 3; i++)
            {
                if (client.Open() && client.IsConnected())
                {
                    StaticLog.Log.Info(this, 0, "Connected to HID device, Switch to HID mode");
                    ChangeConnectMode(ConnectWayType.HID);

                    return;
                }
            }
            StaticLog.Log.Warn(this, 0, "Failed to connect HID device, try reconnect");
        }
        void USBRemoveEventHandler(object sender, EventArrivedEventArgs e)
        {
            StaticLog.Log.Info(this, 0, "Detected USB Removed");
            if (ConnectWayGlobal.ConnectWay != ConnectWayType.HID)
            {
                StaticLog.Log.Info(this, 0, "Already not in HID");
                return;
            }
            var client = Service<BLEServiceController.Service.BLE.HIDController>().Client;
            // Switches back to BLE only when the HID client no longer finds its target device, so
            // removing some other USB device keeps HID mode.
            if (ConnectWayGlobal.ConnectWay == ConnectWayType.HID && !client.HasTargetDevice())
            {
                ChangeConnectMode(ConnectWayType.BLE);
            }
        }

        /// <summary>
        /// ChangeConnectMode closes every service when the chosen mode differs from the current
        /// global value; the USB watcher is attached after the mode is set.
        /// </summary>
        protected void InitConnectWay()
        {
            var client = Service<BLEServiceController.Service.BLE.HIDController>().Client;
            if (client.HasTargetDevice())
            {
                ChangeConnectMode(ConnectWayType.HID);
            }
            else
            {
                ChangeConnectMode(ConnectWayType.BLE);
            }
            HandleUsbManager();
        }
    }
}
