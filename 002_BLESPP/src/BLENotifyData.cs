/*
 * Stores one notification payload: the read callback replaces Data with each incoming array, and
 * GetData copies its first length bytes.
 */
namespace BLE_SPP
{
    public class BLENotifyData
    {
        public const int MaxDataLength = 255;//通知数据缓冲区大小

        public byte[] GetData(int length)
        {
            byte[] d = new byte[length];
            for (int i = 0; i < length; i++)
            {
                d[i] = Data[i];
            }
            return d;
        }

        public byte[] Data = new byte[MaxDataLength];//用来储存收到的通知数据

    }
}
