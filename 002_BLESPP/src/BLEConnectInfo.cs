/*
 * Holds the state BLEClient keeps for one opened device. It stores the service, read and write ids
 * used to write commands and subscribe to notifications, plus the device id, the name, and MAC
 * bytes parsed from the device id. Two notify buffers keep pulse notifications apart from command
 * replies. AllowWriting lets a caller block until the reply to its last write arrives.
 */
using System;
using System.Linq;
using System.Threading;


namespace BLE_SPP
{
    public class BLEConnectInfo
    {
        public readonly UInt16 ServiceUID;//目标服务uid
        public readonly UInt16 ReadUID;//目标设备的消息id
        public readonly UInt16 WriteUID;//目标设备的命令id
        public readonly string DevId;//设备id

        public readonly string Name;//设备名
        /// <summary>
        /// Holds the first five MAC bytes parsed from DevId, while Mac keeps up to six.
        /// </summary>
        public readonly byte[] RssiCompareMac;
        public readonly byte[] Mac;//设备的mac地址

        public delegate void BLEPulseCallBack(byte[] msg);

        public BLENotifyData NotifiedData = new BLENotifyData();//自动获取的通知数据

        public BLENotifyData PulseData = new BLENotifyData();//脉冲的通知数据

        /// <summary>
        /// Starts as an empty delegate so RunPulseCallBack can invoke it with no null check;
        /// AddPulseCallBack chains further handlers onto it.
        /// </summary>
        public BLEPulseCallBack PulseCallBack = new BLEPulseCallBack((msg) => { });//脉冲的回调函数
        /// <summary>
        /// Starts set. Write resets it before each send, and a reply or a disconnect sets it again.
        /// </summary>
        public AutoResetEvent AllowWriting = new AutoResetEvent(true);

        public BLEConnectInfo(UInt16 serviceUid, UInt16 readUid, UInt16 writeUid, string devId, string name)
        {
            ServiceUID = serviceUid;
            ReadUID = readUid;
            WriteUID = writeUid;
            DevId = devId;
            Name = name;
            RssiCompareMac = ToMac(devId, 5);
            Mac = ToMac(devId, 6);
        }

        public void RunPulseCallBack()
        {
            PulseCallBack(PulseData.Data);
        }

        /// <summary>
        /// 把字符串的mac地址转成byte数据
        /// </summary>
        /// <param name="dev_id">设备id</param>
        /// <param name="max_cnt">最多转换的字节数</param>
        public static byte[] ToMac(string dev_id, int max_cnt)
        {
            // Expects exactly one hyphen, as in "x-aa:bb:cc:dd:ee:ff", and parses each colon part
            // as hex. With max_cnt 5 that id gives {0xAA,0xBB,0xCC,0xDD,0xEE}. Any other hyphen
            // count yields an empty array.
            var arr = dev_id.Split("-");
            if (arr.Length != 2)
            {
                return new byte[0];
            }
            string mac_str = arr[arr.Length - 1].ToUpper();
            string[] mac_arr = mac_str.Split(":");
            int real_cnt = Math.Min(max_cnt, mac_arr.Length);
            byte[] mac = new byte[real_cnt];
            for (int i = 0; i < real_cnt; i++)
            {
                mac[i] = Convert.ToByte(mac_arr[i], 16);
            }
            return mac;

        }
    }
}
