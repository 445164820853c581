/*
 * Wraps the native BLE library in a lazily created singleton that scans for, opens, writes to and
 * closes devices, keyed by native handle. Open picks the strongest device with the requested name,
 * checks that the service offers both characteristics, and records a BLEConnectInfo in two maps.
 * Callers then register the read notify, call Write, and block in NotifiedData until
 * DefaultReadNotifyValue stores a reply and sets AllowWriting. Native callbacks are static and
 * reach shared state through GetInstance; a disconnect status closes the handle and wakes any
 * waiter.
 */
using Util;
using Util.LevelLogger;

namespace BLE_SPP
{
    public class BLEClient
    {
        public enum BLEWriteRet
        {
            SUCCESS = 0,//写入成功
            HANDLE_NOT_OPENDED, //设备未打开
            CHANNEL_BUSY,//信道忙，写入失败
            LIB_FAILURE,//库方法调用失败
        }

        /// <summary>
        /// Lets the static native callbacks reach the same maps as callers through GetInstance.
        /// </summary>
        private static BLEClient? _inst = null;
        private Logger? log = null;
        public static BLEClient GetInstance()
        {
            if (_inst == null)
            {
                _inst = new BLEClient();
            }
            return _inst;
        }

        public Logger Log
        {
            get
            {
                if (log == null)
                {
                    log = new Logger();
                }
                return log;
            }
            set
            {
                log = value;
            }
        }

        /// <summary>
        /// Maps each handle to its info; IsConnected(handle) and every per-handle method check
        /// membership here.
        /// </summary>
        private Dictionary<IntPtr, BLEConnectInfo> openedDevice = new Dictionary<IntPtr, BLEConnectInfo>();//已打开的词典

        /// <summary>
        /// Maps a name to its handle so IsAlreadyOpened can return an existing handle; each name
        /// holds one handle, and a later Open of that name overwrites it.
        /// </summary>
        private Dictionary<string, IntPtr> openedDeviceNameMap = new Dictionary<string, IntPtr>();
        /// <summary>
        /// Holds handles that were closed or disconnected; NotifiedData checks it after waking to
        /// tell a disconnect from a reply. Open removes a handle from it if the library hands the
        /// same value out again.
        /// </summary>
        private HashSet<IntPtr> closedHandle = new HashSet<nint>();

        public bool IsConnected()
        {
            return Inited && openedDevice.Count() > 0;
        }

        public bool IsConnected(nint handle)
        {
            return IsConnected() && openedDevice.ContainsKey(handle);
        }
        public bool IsBlueToothOpened()
        {
            return WCH_BLE_LIB.WCHBLEIsBluetoothOpened();
        }

        public int LimitRssi { get; set; } = -80; //设置一个rssi的最小值，低于这个值的设备不显示，就相当于过滤了距离过远的设备了

        /// <summary>
        /// These delegates live in fields so the instance keeps them referenced while native code
        /// may still call them.
        /// </summary>
        private pFunDevConnChangeCallBack defaultOnDevConnChange = new pFunDevConnChangeCallBack(OnDevConnChange);

        private pFunReadCallBack defaultCallBackFunc = new pFunReadCallBack(DefaultReadNotifyValue);//传入pfun

        /// <summary>
        /// DefaultRSSICallBack looks up arrays marshaled afresh on each call, so a match against a
        /// stored Mac depends on the ByteArrayComparer given here.
        /// </summary>
        private Dictionary<byte[], int> RssiDict = new Dictionary<byte[], int>(new ByteArrayComparer());

        private pFunRSSICallBack defaultRSSICallBack = new pFunRSSICallBack(DefaultRSSICallBack);

        //实例化构造器
        private BLEClient()
        {

        }

        ~BLEClient()
        {
            // Closes every device still open when the singleton is finalized.
            Close();
        }

        public bool Inited { get; private set; } = false;



        /// <summary>
        /// 初始化蓝牙库，需初始化成功后功能才可用
        /// </summary>
        public bool Init()
        {
            // A later call returns at once and does not initialise the library again.
            if (Inited)
            {
                return Inited;
            }
            // Exceptions from native init are swallowed, and the Bluetooth-open check below
            // decides the result.
            try
            {
                WCH_BLE_LIB.WCHBLEInit();
            }
            catch
            {
            }
            if (!IsBlueToothOpened())
            {
                Log.Error(this, "蓝牙未打开");
                Inited = false;
                return false;
            }
            // Reads the version number but discards it.
            WCH_BLE_LIB.WCHBLEGetBluetoothVer();
            Inited = true;
            return Inited;
        }

        /// <summary>
        /// 刷新设备,并寻找设置第一个对应名字的设备
        /// </summary>
        public string RefreshAndFindDevice(string target_name, uint max_num , ref int rssi , string target_devid)
        {
            try
            {
                // Closes every opened device before scanning, so a new scan also drops devices
                // opened earlier.
                Close();
                BLEDeviceInfos infos = new BLEDeviceInfos();
                // Scans for 1000 ms with no id filter; max_num goes in as the capacity and comes
                // back as the count found, and BLEDeviceInfos has room for 20 entries.
                WCH_BLE_LIB.WCHBLEEnumDevice(1000, "", ref infos, ref max_num);
                // rssi starts at LimitRssi and tracks the best strength seen, and a candidate must
                // be strictly stronger to win. With LimitRssi -80 and name matches at -75 and -60,
                // the result is the id of the -60 device.
                rssi = LimitRssi;

                string? mac = null;

                for (int i = 0; i < max_num; i++)
                {

                    // Name and DevID are fixed 260-byte buffers, and trailing NULs are trimmed
                    // here.
                    string name = System.Text.Encoding.UTF8.GetString(infos.infos[i].Name).TrimEnd((char)0);
                    string dev_id = System.Text.Encoding.UTF8.GetString(infos.infos[i].DevID).TrimEnd((char)0);
                    int now_rssi = infos.infos[i].Rssi;

                    if (now_rssi < LimitRssi)
                    {
                        Log.Info(this, $"device : {i + 1}");
                        Log.Info(this, "\tName : " + name + " Pass");
                        Log.Info(this, $"\tRssi : {infos.infos[i].Rssi}");
                    }
                    else
                    {
                        Log.Info(this, $"device : {i + 1}");
                        Log.Info(this, "\tName : " + name);
                        Log.Info(this, "\tDevID : " + dev_id);
                        Log.Info(this, $"\tRssi : {infos.infos[i].Rssi}");
                        // When target_devid is given, only a device with exactly that id can be
                        // chosen.
                        if (!string.IsNullOrEmpty(target_devid) && !target_devid.Equals(dev_id))
                        {
                            Log.Info(this, $"devid mismatch, target: {target_devid}");
                            continue;
                        }
                        if (name == target_name)
                        {
                            if (now_rssi > rssi)
                            {
                                rssi = now_rssi;
                                mac = dev_id;
                            }
                        }
                    }
                    
                }
                if (mac == null)
                {
                    Log.Warn(this, $"not found device: {target_name}");
                }

                // Returns null when nothing matched and an empty string when an exception
                // occurred; Open treats both as not found through IsDevIdValid.
                return mac;
            }
            catch (Exception e)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 判断设备是否为空
        /// </summary>
        /// <param name="devId"></param>
        private bool IsDevIdValid(ref String devId)
        {
            return devId != null && devId.Length > 0;
        }

        /// <summary>
        /// 判断是否已经打开了某个设备
        /// </summary>
        private bool IsAlreadyOpened(string name, ushort service_id, ushort read_id, ushort write_id)
        {
            // Returns true only when the name is open with the same service, read and write ids.
            if (openedDeviceNameMap.ContainsKey(name))
            {

                var handle = openedDeviceNameMap[name];
                var info = openedDevice[handle];
                if (info.ServiceUID == service_id && info.ReadUID == read_id && info.WriteUID == write_id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 打开设备，返回设备指针
        /// </summary>
        /// <param name="name">设备名</param>
        /// <param name="service_id">服务id</param>
        /// <param name="read_id">接收id</param>
        /// <param name="write_id">发送id</param>
        public IntPtr Open(string name, ushort service_id, ushort read_id, ushort write_id, uint maxCnt = 20, string? devid = null)
        {
            // Returns 0 in four cases: Init fails, no device is found, the native open fails, or
            // the characteristics are missing.
            if (!Init())
            {
                return (IntPtr)0;
            }
            if (IsAlreadyOpened(name, service_id, read_id, write_id))
            {
                return openedDeviceNameMap[name];
            }
            int rssi = 0;
            var find_ret = RefreshAndFindDevice(name, maxCnt, ref rssi, devid);
            if (!IsDevIdValid(ref find_ret)) //没找到dev对应名字的设备
            {
                return (IntPtr)0;
            }
            IntPtr handle = WCH_BLE_LIB.WCHBLEOpenDevice(find_ret, defaultOnDevConnChange);
            if (!handle.Equals((IntPtr)0))
            {

                // outNum goes in as the array capacity of 20, and slots left unfilled stay 0.
                ushort outNum = 20;
                ushort[] arr = new ushort[outNum];
                WCH_BLE_LIB.WCHBLEGetAllServicesUUID((IntPtr)handle, arr, ref outNum);

                // Only the first service equal to service_id is examined; the break below leaves
                // the loop whether or not both characteristics were found.
                foreach (var uuid in arr)
                {
                    Log.Info(this, "\t Service UUID : " + uuid.ToString("X2"));
                    if (uuid == service_id)
                    {
                        //寻找可写和可读的uuid
                        bool rid_b = false;
                        bool wid_b = false;

                        //获取可写，可读UUID
                        outNum = 20;
                        ushort[] uuids = new ushort[outNum];
                        WCH_BLE_LIB.WCHBLEGetCharacteristicByUUID((IntPtr)handle, uuid, uuids, ref outNum);
                        foreach (var uuid_raw in uuids)
                        {
                            // Zero entries are unfilled capacity.
                            if (uuid_raw == 0)
                            {
                                continue;
                            }
                            Log.Info(this, $"\t c UUID : {uuid_raw}");
                            if (uuid_raw == read_id)
                            {
                                rid_b = true;
                            }
                            if (uuid_raw == write_id)
                            {
                                wid_b = true;
                            }
                            // Succeeds as soon as both ids have appeared, in either order; if
                            // read_id equals write_id, a single entry satisfies both.
                            if (rid_b && wid_b)
                            {
                                Log.Info(this, $"打开设备成功，设备指针地址 ：{handle}");
                                BLEConnectInfo info = new BLEConnectInfo(service_id, read_id, write_id, find_ret, name);
                                openedDevice[(IntPtr)handle] = info;
                                openedDeviceNameMap[name] = (IntPtr)handle;
                                if (closedHandle.Contains((nint)handle))
                                {
                                    closedHandle.Remove((nint)handle);
                                }
                                //注册RSSI回调
                                RegisterRssiCallBack(true);
                                RssiDict[info.Mac] = rssi;
                                Console.WriteLine("BLE Opened Device name:" + name);
                                return (IntPtr)handle;


                            }
                        }
                        break;
                    }
                }
                Log.Warn(this, $"没有同时找到rid & wid，设备指针地址 ：{handle}， rid {read_id}, wid {write_id}");
                // Releases the native handle because the service lacked one or both
                // characteristics.
                WCH_BLE_LIB.WCHBLECloseDevice((IntPtr)handle);
            }
            else
            {
                Log.Error(this, $"打开设备失败，设备指针地址 ：{handle}");
            }
            return (IntPtr)0;
        }

        public void Close(nint handle)
        {
            // Returns at once for 0 or an unknown handle, so a second close of the same handle
            // does nothing.
            if (handle.Equals(0) || !openedDevice.ContainsKey(handle))
            {
                return;
            }
            Log.Info(this, $"Closing Device: {handle}");
            Console.WriteLine("BLE Closed");
            // Unregisters notify while the handle is still in openedDevice, because CloseNotify
            // returns early once IsConnected(handle) is false.
            CloseNotify(handle);
            WCH_BLE_LIB.WCHBLECloseDevice(handle);

            try
            {
                var info = openedDevice[handle];
                RssiDict.Remove(info.Mac);
                openedDeviceNameMap.Remove(info.Name);
                openedDevice.Remove(handle);
                closedHandle.Add(handle);
            }
            catch (KeyNotFoundException e)
            {
                Log.Error(this, $"Handle {handle} already been closed\r{e}");
            }
        }

        public void Close()
        {
            // Copies the keys first because Close(handle) removes entries during the loop.
            foreach (var handle in openedDevice.Keys.ToList())
            {
                Close(handle);
            }
            openedDevice.Clear();
        }
        private static void OnDevConnChange(nint hDev, byte ConnectStatus)
        {
            BLEClient.GetInstance().Log.Warn($"Status Change!!! {ConnectStatus}");
            // Status 0 adds the handle to closedHandle before setting AllowWriting. A thread in
            // NotifiedData then wakes, finds the handle closed and throws EndOfStreamException,
            // and the device is closed and unregistered.
            if (ConnectStatus == 0)
            {
                BLEClient.GetInstance().closedHandle.Add(hDev);
                BLEClient.GetInstance().openedDevice[hDev].AllowWriting.Set();
                BLEClient.GetInstance().Close(hDev);
            }
        }

        public byte RegisterNotify(nint handle, pFunReadCallBack pfun)
        {

            if (!IsConnected(handle))
            {
                // Returns 3 for an unconnected handle; otherwise the library's status comes back.
                return 3;
            }
            BLEConnectInfo info = openedDevice[handle];
            Log.Info(this, "Registering Notify");
            // Passes the handle as the callback context, which DefaultReadNotifyValue receives as
            // paramInf to find the device.
            return WCH_BLE_LIB.WCHBLERegisterReadNotify(handle, info.ServiceUID, info.ReadUID, pfun, handle);
        }

        public byte CloseNotify(nint handle)
        {
            if (!IsConnected(handle))
            {
                return 3;
            }
            BLEConnectInfo info = openedDevice[handle];
            Log.Info(this, "Closing Notify");
            // Registering a null callback for the same characteristic stops its notifications.
            return WCH_BLE_LIB.WCHBLERegisterReadNotify(handle, info.ServiceUID, info.ReadUID, null, handle);

        }

        public byte RegisterNotify(nint handle)
        {
            return RegisterNotify(handle, defaultCallBackFunc);
        }

        private static void DefaultReadNotifyValue(IntPtr paramInf, ref ReadByteBuffer readBuffer, ulong length)
        {
            if (readBuffer.data.Length < 4)
            {
                //也许是噪声
                return;
            }
            // A third byte of 0xEF marks a pulse. It goes to PulseData and the pulse callbacks
            // without setting AllowWriting, so it never completes a pending NotifiedData.
            if (readBuffer.data[2] == 0xef)
            {
                //脉冲通知
                GetInstance().openedDevice[paramInf].PulseData.Data = readBuffer.data;
                GetInstance().openedDevice[paramInf].RunPulseCallBack();//执行回调函数
                return;
            }
            //指令消息通知
            Console.WriteLine("BLE Received:" + BitConverter.ToString(readBuffer.data));
            // Any other payload is a command reply, and it is stored before Set so the woken
            // NotifiedData reads this reply.
            GetInstance().openedDevice[paramInf].NotifiedData.Data = readBuffer.data;
            GetInstance().openedDevice[paramInf].AllowWriting.Set();

        }

        public void AddPulseCallBack(nint handle, BLEConnectInfo.BLEPulseCallBack callback)
        {
            if (!openedDevice.ContainsKey(handle))
            {
                return;
            }
            // Chains the handler with +=; handles that are not open are ignored.
            openedDevice[handle].PulseCallBack += callback;
        }

        public void ClearPulseCallBack(nint handle)
        {
            // Replaces the whole chain with an empty delegate rather than null, so
            // RunPulseCallBack stays callable.
            openedDevice[handle].PulseCallBack = new BLEConnectInfo.BLEPulseCallBack((byte[] msg) => { });
        }



        /// <summary>
        /// 等待直到Notify收到数据或超时，阻塞函数
        /// </summary>
        /// <param name="length">数据长度信息</param>
        /// <param name="timeOut">超时ms数</param>
        /// <exception cref="EndOfStreamException"></exception>
        /// <exception cref="TimeoutException"></exception>
        public byte[] NotifiedData(nint handle, int length = BLENotifyData.MaxDataLength, int timeOut = -1)
        {
            if (!IsConnected(handle))
            {
                throw new EndOfStreamException();
            }
            byte[] data;
            // AllowWriting auto-resets, so each Set releases one wait. After Write resets it, this
            // returns only when a reply or a disconnect sets it. If nothing was written since the
            // last reply, or on first use since it starts set, it returns at once with the
            // previous buffer. timeOut -1 waits without limit.
            if (openedDevice[handle].AllowWriting.WaitOne(timeOut))
            {
                if (closedHandle.Contains(handle))
                {
                    throw new EndOfStreamException();
                }
                data = openedDevice[handle].NotifiedData.GetData(length);
            }
            else
            {

                throw new TimeoutException();
            }
            return data;
        }

        /// <summary>
        /// 写入命令
        /// </summary>
        /// <param name="handle">设备指针</param>
        /// <param name="msg">消息内容</param>
        public BLEWriteRet Write(nint handle, byte[] msg)
        {
            if (!IsConnected(handle))
            {
                return BLEWriteRet.HANDLE_NOT_OPENDED;
            }
            var conn = openedDevice[handle];

            // Resets before sending, so the next NotifiedData waits for this
            // command's reply.
            conn.AllowWriting.Reset();
            // Writes without response, so 0 only means the library accepted the bytes, not that
            // the device replied; any nonzero status maps to LIB_FAILURE.
            var ret = WCH_BLE_LIB.WCHBLEWriteCharacteristic(handle, conn.ServiceUID, conn.WriteUID, false, msg, (uint)msg.Length);
            if (ret != 0)
            {
                return BLEWriteRet.LIB_FAILURE;
            }
            return BLEWriteRet.SUCCESS;
        }

        private byte RegisterRssiCallBack(bool open)
        {

            try
            {
                // true registers defaultRSSICallBack and false clears it; if registering throws,
                // it falls back to clearing.
                if (open)
                {
                    return WCH_BLE_LIB.WCHBLERegisterRSSINotify(defaultRSSICallBack);
                }
                else
                {
                    return WCH_BLE_LIB.WCHBLERegisterRSSINotify(null);
                }
            }
            catch (Exception)
            {
                return WCH_BLE_LIB.WCHBLERegisterRSSINotify(null);
            }
        }

        public static void DefaultRSSICallBack(byte[] pMac, int rssi)
        {
            var rssi_dict = GetInstance().RssiDict;
            // Updates only MACs already in RssiDict, which Open adds, and drops readings for other
            // devices.
            if (rssi_dict.ContainsKey(pMac))
            {
                rssi_dict[pMac] = rssi;
            }
        }
        public int Rssi(nint handle)
        {
            // Returns 0 both for an unconnected handle and when no reading exists.
            if (!IsConnected(handle))
            {
                return 0;
            }
            var info = openedDevice[handle];
            if (RssiDict.ContainsKey(info.Mac))
            {
                return RssiDict[info.Mac];
            }
            return 0;
        }

        public string DeviceName(nint handle) {
            if (!IsConnected(handle))
            {
                return string.Empty;
            }
            var info = openedDevice[handle];
            if (info != null) {
                return info.Name;
            }
            return string.Empty;  
        }
        public byte[] Mac(nint handle)
        {
            // Returns a new all-zero 6-byte array for an unconnected handle, and the stored Mac
            // array itself otherwise.
            if (!IsConnected(handle))
            {
                return new byte[6];
            }
            return openedDevice[handle].Mac;
        }

        static void Main(string[] args)
        {
        }
    }
}
