using System.Text;
using static LibCommon.Services.SocketClient;

namespace LibCommon.Services
{
    /// <summary>
    /// Frames a datagram for SocketClient: 2-byte key (big-endian), 2 bytes that the receiver
    /// skips (written as 0), then the UTF-8 body.
    /// </summary>
    public static class DataTransCommandBuilder
    {
        public static byte[] BuildHeartCmd()
        {
            return Build(OBTAROPackageDataPrefix.OBTARO_PACKAGE_HEART, "");
        }

        public static byte[] BuildMsgCmd(string msg)
        {
            return Build(OBTAROPackageDataPrefix.OBTARO_PACKAGE_MESSAGE, msg);
        }

        public static byte[] BuildEventMsgCmd(string msg)
        {
            return Build(OBTAROPackageDataPrefix.OBTARO_PACKAGE_COMMAND, msg);
        }

        private static byte[] Build(OBTAROPackageDataPrefix key, string msg)
        {
            var body = Encoding.UTF8.GetBytes(msg ?? "");
            var frame = new byte[4 + body.Length];
            frame[0] = (byte)((ushort)key >> 8);
            frame[1] = (byte)key;
            body.CopyTo(frame, 4);
            return frame;
        }
    }
}
