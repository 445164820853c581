/*
 * Finds gamepads among the local HID devices, opens their DInput interface and keeps an
 * asynchronous read running on it. GetDeviceListAndOpen clears and rebuilds
 * UsbDataManager.gFdgDeviceDic, keyed by each device's index in the HidSharp enumeration. It
 * registers paths with one vendor/product pair as XInput and opens mi_02 interfaces that match
 * FDGDevice's ID tables as DInput. Opened streams are kept in the static gDeviceStreamList, and
 * BeginAsyncReadNew and ReadCompleted form a self-rearming read loop that hands each report to
 * DInputDataManager. A scan that finds nothing, or a read that raises IOException, ends in
 * OnDeviceRemoved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using LibCommon.Utils;
using GameController.ServiceHandler.Config;
using GameController.ServiceHandler.DataManager;
using GameController.ServiceHandler.Drivers;
using GameController.ServiceHandler.Service.Protocol;
using HidSharp;
using Newtonsoft.Json;

namespace GameController.ServiceHandler.Service
{
    public class HID
    {
        /// <summary>
        /// Raised from OnDeviceRemoved after the unconnected callback, both when a scan finds no
        /// device and when a read fails with IOException.
        /// </summary>
        public event EventHandler DeviceRemoved;

        /// <summary>
        /// ReadCompleted sets this on each successful read, and only a disconnect scan clears it.
        /// The col01 wait loop polls it, so a value left true from an earlier session ends that
        /// wait after one second.
        /// </summary>
        public bool CanReadData = false;
       
        private static DeviceStream gDeviceStream;
        /// <summary>
        /// Holds open streams keyed by report index. It is static but recreated by InitData on
        /// every construction, so a new HID instance replaces the dictionary that earlier ones
        /// used.
        /// </summary>
        public static Dictionary<int, DeviceStream> gDeviceStreamList;

        public bool isOpen = false;
        public static HID instance;
        /// <summary>
        /// Reset at the start of each scan and set when an XInput device is found or a DInput
        /// stream opens; it decides whether the scan ends in a disconnect.
        /// </summary>
        public static bool IsHaveConnect = false;
        public static bool IsChecking = false;

        /// <summary>
        /// A one-shot request that the next received report clears before asking DInputDataManager
        /// for device info.
        /// </summary>
        public static bool IsNeedReadGamePadInfo = false;

        public static bool IsNeedRestartInfo = false;

        /// <summary>
        /// Keeps only the latest BeginRead result, because each re-arm overwrites it.
        /// </summary>
        private IAsyncResult IReadResult;
        
        public static bool IsDelayCheck = false;

        public HID()
        {
            InitData();
        }
        public void InitData()
        {
            gDeviceStreamList = new Dictionary<int, DeviceStream>();
        }

        /// <summary>
        /// Creates the instance on the first call; later calls return that same object.
        /// </summary>
        public static HID GetInstance()
        {
            if (instance == null)
            {
                instance = new HID();
            }
            return instance;
        }

        /// <summary>
        /// status appears only in log lines. The returned dictionary is the shared
        /// UsbDataManager.gFdgDeviceDic itself, so a later scan clears and refills what callers
        /// hold.
        /// </summary>
        public async System.Threading.Tasks.Task<Dictionary<int, FDGDeviceInfo>> GetDeviceListAndOpen(bool status = false)
        {
            IsHaveConnect = false;
            IsChecking = true;
            // Tasks are stopped and the map is cleared first, so no entry from a previous scan
            // survives and indexes are assigned from scratch.
            UsbDataManager.StopAllTask();
            FLog.d("HID status 1:" + status.ToString());
            UsbDataManager.gFdgDeviceDic.Clear();
            var deviceList = HidSharp.DeviceList.Local.GetAllDevices().ToList();
            // Declared outside the loop, so afterwards it holds the last enumerated device's info,
            // which is what CloseStream receives when the scan ends in a disconnect.
            var deviceInfo = new FDGDeviceInfo();
            foreach (var hidDevice in deviceList)
            {
                deviceInfo = new FDGDeviceInfo();
                // The report index is the device's position in this enumeration, so a controller
                // can get a different ID after devices are added or removed.
                int reportIndex = deviceList.IndexOf(hidDevice);
                FLog.d($"【USB-{status}】device report Index:{reportIndex}");
                var devicePath = hidDevice.DevicePath.ToLower();
                var deviceDes = hidDevice.ToString().ToLower();
                // The path was lower-cased above, so this match is case-insensitive; such a device
                // is recorded as XInput and no stream is opened for it here.
                if (devicePath.Contains("vid_045e") && devicePath.Contains("pid_028e"))
                {
                    FLog.d("found Xinput device report Index:[" + reportIndex + "] fdg info:" + JsonConvert.SerializeObject(UsbDataManager.gFdgDeviceDic));
                    FLog.d("FDG DeviceInfo:" + JsonConvert.SerializeObject(UsbDataManager.FDGDeviceInfo));
                    if (!UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
                    {
                        FLog.d($"【USB-{status}】XInput connected");
                        deviceInfo.IsConnect = true;
                        deviceInfo.ConnectMode = "XInput";
                        deviceInfo.ProductName = hidDevice.GetFriendlyName();
                        FLog.d("【First】found Xinput device report Index:[" + reportIndex + "] fdg info:" + JsonConvert.SerializeObject(deviceInfo));
                    }
                    else
                    {
                        FLog.d("【Repeat】found Xinput device report Index:[" + reportIndex + "] fdg info:" + JsonConvert.SerializeObject(deviceInfo));
                    }
                    IsHaveConnect = true;
                    // When no FDG info is known, or its DeviceId is negative, the entry goes to
                    // UpdateFDGInfo; otherwise it goes to AddFDgInfo.
                    if(UsbDataManager.FDGDeviceInfo == null || UsbDataManager.FDGDeviceInfo?.DeviceId < 0)
                        XInputDataManager.GetCurrentInstance().UpdateFDGInfo(reportIndex, deviceInfo);
                    else
                        XInputDataManager.GetCurrentInstance().AddFDgInfo(reportIndex, deviceInfo);
                }

                // col02 collections stop here, after the XInput check but before any DInput
                // matching.
                if (devicePath.Contains("col02"))
                {
                    continue;
                }
                
                // SFDG_PIDS and SFDG_VIDS are parallel arrays read at the same index, so SFDG_VIDS
                // needs at least as many entries as SFDG_PIDS.
                for (int i = 0; i < FDGDevice.SFDG_PIDS.Length; i++)
                {
                    if (devicePath.Contains(FDGDevice.SFDG_PIDS[i]) && devicePath.Contains(FDGDevice.SFDG_VIDS[i]))
                    {
                        FLog.d("devicePath：" + devicePath);
                    }
                    // Only interface mi_02 of a matching device is opened; other matching
                    // interfaces are just logged above.
                    if (devicePath.Contains(FDGDevice.SFDG_PIDS[i]) && devicePath.Contains(FDGDevice.SFDG_VIDS[i]) && devicePath.Contains("mi_02"))
                    {
                        FLog.d("found dinput device retport Index:" + reportIndex);
                        FLog.d("FDG DeviceInfo:" + JsonConvert.SerializeObject(UsbDataManager.FDGDeviceInfo));
                        DeviceStream tmpDeviceStream = null;
                        try
                        {
                            if (hidDevice.TryOpen(out tmpDeviceStream))
                            {
                                if (DInputDataManager.eReport != null)
                                    DInputDataManager.eReport.reportID = (byte)reportIndex;
                                // A stream already tracked for this index is reused: its read loop
                                // restarts, device info is requested again after 500 ms whatever
                                // DeviceId holds, and continue skips adding a second entry.
                                if (gDeviceStreamList.ContainsKey(reportIndex))
                                {
                                    FLog.d("【Already open】:"+ reportIndex);
                                    BeginAsyncReadNew(Convert.ToByte(reportIndex), gDeviceStreamList[reportIndex]);
                                    this.isOpen = true;
                                    IsHaveConnect = true;
                                    if(UsbDataManager.gFdgDeviceDic.ContainsKey(reportIndex))
                                    {
                                        if (UsbDataManager.gFdgDeviceDic[reportIndex].DeviceId <= 0)
                                        {
                                            await System.Threading.Tasks.Task.Delay(500);
                                            FLog.d("【Already open】retray get deviceInfo after 500ms:"+ reportIndex);
                                            DInputDataManager.GetCurrentInstance().GetDeviceInfo();
                                        }
                                        else
                                        {
                                            await System.Threading.Tasks.Task.Delay(500);
                                            FLog.d("【Already open】retray get deviceInfo after 500ms:"+ reportIndex);
                                            DInputDataManager.GetCurrentInstance().GetDeviceInfo();
                                        }
                                        continue;
                                    }
                                }

                                deviceInfo.IsConnect = true;
                                deviceInfo.ConnectMode = "DInput";
                                deviceInfo.ProductName = hidDevice.GetFriendlyName();
                                IsHaveConnect = true;
                                // The previous stream is disposed only when it is a different
                                // object, so storing the same stream again does not close it.
                                if (gDeviceStreamList.ContainsKey(reportIndex) && gDeviceStreamList[reportIndex] != null && gDeviceStreamList[reportIndex] != tmpDeviceStream)
                                {
                                    gDeviceStreamList[reportIndex].Dispose();
                                }
                                gDeviceStreamList[reportIndex] = tmpDeviceStream;
                                IsNeedReadGamePadInfo = true;

                                try
                                {
                                    FLog.d($"BeginAsyncReadNew1_{reportIndex}_{devicePath}");
                                    // On the col01 collection, one read without a timeout is
                                    // started and the loop then waits up to 20 times, one second
                                    // apart, until a read succeeds and sets CanReadData. That is
                                    // about 20 seconds at most.
                                    if (devicePath.Contains("col01"))
                                    {
                                        FLog.d($"BeginAsyncReadNew2_{reportIndex}_{devicePath}");
                                        tmpDeviceStream.ReadTimeout = System.Threading.Timeout.Infinite;
                                        // If the first read completes within a second, CanReadData
                                        // is true at j = 1, so the loop exits after one delay and
                                        // retries drops by one. Otherwise the loop runs all 20
                                        // passes.
                                        for (var j = 0; j < 20; j++)
                                        {
                                            FLog.d("读取数据：" + j + CanReadData);
                                            if (j > 0 && this.CanReadData)
                                            {
                                                break;
                                            }
                                            UsbDataManager.retries--;
                                            if (j == 0)
                                            {
                                                BeginAsyncReadNew(Convert.ToByte(reportIndex), tmpDeviceStream);
                                            }
                                            IsNeedReadGamePadInfo = true;
                                            await System.Threading.Tasks.Task.Delay(1000);
                                        }
                                    }
                                    else
                                    {
                                        BeginAsyncReadNew(Convert.ToByte(reportIndex), tmpDeviceStream);    
                                    }
                                    this.isOpen = true;
                                }
                                catch (Exception e2)
                                {
                                    FLog.d($"{reportIndex}_ERROR");
                                    FLog.d($"{reportIndex}_ERROR");
                                    FLog.d($"{reportIndex}_ERROR");
                                    FLog.d($"{reportIndex}_ERROR");
                                    FLog.d($"{reportIndex}_ERROR");
                                }
                                
                                FLog.d($"【USB-{status}】Dinput Opened device Success Index:[{reportIndex}],fdg device info:" + JsonConvert.SerializeObject(deviceInfo));
                            }
                            else
                            {
                                FLog.d("Dinput Opened device Failed");
                            }
                        }
                        catch (Exception e)
                        {
                            FLog.d("Dinput Opened device Exception:" + e.Message + "stack trace:" + e.StackTrace);
                        }
                        // Add runs whether or not the open succeeded, so a failed open still
                        // records the index, with IsConnect left false.
                        UsbDataManager.gFdgDeviceDic.Add(reportIndex, deviceInfo);
                        tmpDeviceStream = null;
                    }
                }
                
            }
            FLog.d("ReportId:" + UsbDataManager.ReportIndex.ToString());
            // The scan counts as a disconnect whenever IsHaveConnect stayed false, even if failed
            // opens left entries in the dictionary.
            if (!IsHaveConnect || UsbDataManager.gFdgDeviceDic == null || UsbDataManager.gFdgDeviceDic.Count == 0)
            {
                //设置断开状态
                UsbDataManager.DisConnect();
                gDeviceStreamList.Clear();
                EventArgs args = new EventArgs();
                FLog.d("remove disconnect" + IsHaveConnect.ToString());
                ScreenDataTransService.CloseStream(deviceInfo);
                OnDeviceRemoved(args);
                // Clearing the read state means the next open starts with CanReadData false, so
                // the col01 wait runs fully.
                IReadResult = null;
                this.CanReadData = false;
            }
            IsChecking = false;
            return UsbDataManager.gFdgDeviceDic;
        }

        /// <summary>
        /// Starts one 32-byte read into a fresh StateObject that carries the report ID and stream
        /// to ReadCompleted. A null stream is ignored, and a BeginRead exception is logged, leaving
        /// no read pending.
        /// </summary>
        private void BeginAsyncReadNew(byte reportId, DeviceStream deviceStream)
        {
            try
            {
                if (deviceStream != null)
                {
                    StateObject state = new StateObject();
                    state.reportId = reportId;
                    state.hidStream = deviceStream;
                    IReadResult = deviceStream.BeginRead(state.buffer, 0, 32, ReadCompleted, state);
                }
            }
            catch (Exception e)
            {
                FLog.d("BeginAsyncReadNew exception:" + e.Message + " stack trace:" + e.StackTrace);
            }
        }

        private void ReadCompleted(IAsyncResult iResult)
        {
            StateObject state = (StateObject)iResult.AsyncState;
            DeviceStream hidStream = state.hidStream;
            int bytesRead = 0;
            try
            {
                if (hidStream.CanRead)
                {
                    try
                    {
                        // EndRead failures are swallowed and leave bytesRead at 0, so the loop for
                        // this stream stops without a removal event. The IOException handler below
                        // sees only errors from CanRead or from handling a report.
                        bytesRead = hidStream.EndRead(iResult);
                    }
                    catch (Exception e)
                    {
                    }
                    if (bytesRead > 0)
                    {
                        Report eReport = new Report(state.reportId, state.buffer);
                        DInputDataManager.GetCurrentInstance().CallbackDataReceive(eReport);
                        this.CanReadData = true;
                        // The first report after an open becomes DInputDataManager's current
                        // report and index before device info is requested.
                        if(IsNeedReadGamePadInfo)
                        {
                            IsNeedReadGamePadInfo = false;
                            DInputDataManager.eReport = eReport;
                            DInputDataManager.ReportIndex = eReport.reportID;
                            DInputDataManager.GetCurrentInstance().GetDeviceInfo();
                        }
                        BeginAsyncReadNew(state.reportId, state.hidStream);
                    }
                } 
            }
            catch (IOException e)
            {
                EventArgs args = new EventArgs();
                FLog.d("remove disconnect2");
                OnDeviceRemoved(args);
            }
        }

        /// <summary>
        /// The unconnected callback runs first, then subscribers, then operation-data listening is
        /// turned off and the PS5Driver device is removed. It is called from both the scan and
        /// ReadCompleted.
        /// </summary>
        protected virtual void OnDeviceRemoved(EventArgs e)
        {
            FLog.d("disconnected");
            GamepadInfoNotice.UnConnectedCB();
            FLog.d("send disconnected CB");
            if (DeviceRemoved != null)
            {
                DeviceRemoved(this, e);
            }
            UsbDataManager.IsListenOperationData = false;
            PS5Driver.RemoveDevice();

        }
    }
}
