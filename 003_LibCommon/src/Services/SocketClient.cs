/*
 * A UDP client that sends to one fixed remote endpoint through one socket and listens on a
 * separate local port through another. Each incoming datagram is cut into a two-byte big-endian
 * key and a body starting at byte 4. The result is wrapped in OBTAROPackageInfo and handed to a
 * caller-supplied callback, and keys up to 3 have their body decoded as UTF-8 text. Sending
 * accepts UTF-8 text or raw bytes, and failures are logged rather than thrown. Close releases both
 * sockets.
 */
using LibCommon.Utils;
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace LibCommon.Services
{
    public class SocketClient
    {
        /// <summary>
        /// Callback that ReceiveData invokes once for each datagram of at least 5 bytes.
        /// </summary>
        public delegate void OnDataReceived(OBTAROPackageInfo msg);

        /// <summary>
        /// Datagram keys (bytes 0-1). Only keys up to 3 carry a body (OBTAROPackageInfo), and 2 is
        /// the heartbeat. The app accepts MOUDLE_PASSTHROUGH, the service OBTARO_PACKAGE_COMMAND;
        /// both send with DataTransCommandBuilder.BuildEventMsgCmd, so the two are one key.
        /// </summary>
        public enum OBTAROPackageDataPrefix : ushort
        {
            OBTARO_PACKAGE_MESSAGE = 1,
            OBTARO_PACKAGE_HEART = 2,
            OBTARO_PACKAGE_COMMAND = 3
        }

        public enum MOUDLE : ushort
        {
            MOUDLE_PASSTHROUGH = OBTAROPackageDataPrefix.OBTARO_PACKAGE_COMMAND
        }

        private readonly UdpClient _sendClient;
        private readonly UdpClient _receiveClient;
        private readonly string _ipAddress;
        private readonly int _portSender;

        private readonly int _portReceive;

        public SocketClient(string ipAddress, int portNumSender, int portNumReceive)
        {
            _ipAddress = ipAddress;
            _portReceive = portNumReceive;
            _portSender = portNumSender;

            try
            {
                // 定义服务器的ip、端口
                FLog.d($"ipAddress:{ipAddress}_portNumSender:{portNumSender}_portNumReceive:{portNumReceive}");
                // This overload sets a default remote host, so Send needs no endpoint; the receive
                // socket is bound to the given local port on any interface.
                _sendClient = new UdpClient(ipAddress, portNumSender);
                _receiveClient = new UdpClient(portNumReceive);
            }
            catch (Exception e)
            {
                // On failure the exception is only logged, and whichever client was not yet
                // created stays null. ReceiveData checks for that, and Send's catch-all reports it
                // as an unknown error.
                FLog.d("Exception ipAddress:" + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Loops until the socket throws. The error is printed and rethrown, so the returned task
        /// faults.
        /// </summary>
        public async Task ReceiveData(OnDataReceived onDataReceived)
        {
            if (_receiveClient == null)
            {
                throw new InvalidOperationException("Receive client is not initialized.");
            }

            if (onDataReceived == null)
            {
                throw new ArgumentNullException(nameof(onDataReceived), "The callback delegate cannot be null.");
            }

            try
            {
                while (true)
                {
                    var receivedResults = await _receiveClient.ReceiveAsync();

                    var receivedBytes = receivedResults.Buffer;

                    // Datagrams under 5 bytes are dropped, so every accepted one has a key and at
                    // least one body byte; bytes 2 and 3 are skipped. Example: 00 02 xx xx 41
                    // gives key "2", body "A" and IsHeart true.
                    if (receivedBytes.Length < 5)
                    {
                        continue;
                    }
                    OBTAROPackageInfo info = new OBTAROPackageInfo(new byte[] { receivedBytes[0], receivedBytes[1] },
                        receivedBytes.Skip(4).ToArray());
                    onDataReceived(info);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error occurred: {ex.Message}");
                throw;
            }
        }
        static void PrintByteArray(byte[] array)
        {
            for (int i = 0; i < array.Length; i++)
            {
                int rowLength = i % 4;
            }
        }

        public void Send(string data)
        {
            // 通过字符编码将字符串转为字节数组
            var sendBytes = Encoding.UTF8.GetBytes(data);

            // 发送数据到服务器
            Send(sendBytes);
        }

        public void Send(byte[] data)
        {
            try
            {
                // Errors are logged by type and swallowed, so callers get no signal that a send
                // failed.
                _sendClient.Send(data, data.Length);
            }
            catch (Exception e)
            {
                FLog.d("Error Sending Message: ");

                switch (e)
                {
                    case SocketException _:
                        FLog.d("Couldn't Access Port. " + e.Message);
                        break;
                    case ObjectDisposedException _:
                        FLog.d("Connection closed. Restarting...");
                        break;
                    default:
                        FLog.d("Unknown Error: " + e.Message);
                        break;
                }
            }
        }

        /// <summary>
        /// Closes both the send socket and the receive socket.
        /// </summary>
        public void Close()
        {
            _sendClient.Close();
            _receiveClient?.Close();
        }

        public class OBTAROPackageInfo
        {
            public OBTAROPackageInfo(byte[] header, byte[] body)
            {
                try
                {
                    // Big-endian key: header 01 02 gives 258. A header that is null or too short
                    // to index lands in the catch, leaving Key "0", IsHeart false and Body null.
                    Key = (header[0] * 256 + header[1]).ToString();
                }
                catch (Exception)
                {
                    Key = "0";
                    return;
                }

                // Keys above 3 keep Body null and IsHeart false. For keys 0-3, an empty body
                // counts as a heartbeat whatever the key; otherwise only key 2 marks a heartbeat.
                if (header[0] * 256 + header[1] <= 3)
                {
                    if (body.Length == 0)
                    {
                        FLog.d("OBTAROPackageInfo body length:0   Key:" + Key);
                        Body = null;
                        IsHeart = true;
                        return;
                    }
                    Body = Encoding.UTF8.GetString(body, 0, body.Length);
                    IsHeart = string.Equals("2", Key);
                }
            }

            public string Key { get; set; }
            public bool IsHeart { get; set; }
            public string Body { get; set; }
        }
    }
}
