/*
 * Binds a UDP socket to a local address and port, receives datagrams on a background thread and
 * keeps the latest one as a UTF-8 string in a one-slot mailbox that callers poll through
 * TryRecived. Send uses the same bound socket to reach other ports. The receive thread writes
 * recived and recivedMsg and callers read and reset them, so only the newest message waits between
 * polls.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using System.Threading;
using System;
namespace Util.UDP
{
    public class Options
    {
        public const int PaddingTime = 50;
    }
    public class UDPClient : IDisposable
    {
        Socket? Server;
        Thread listenThread;
        public readonly string Address;
        public readonly int Port;

        bool recived = false;
        string recivedMsg;
        bool connected = false;
        int unconnectedCnt = 0;
        public UDPClient(int port, string address = "127.0.0.1") {
            Address = address;
            Port = port;
            // Up to 100 attempts, and a failed bind or thread start is printed and retried while
            // the first success breaks out.
            for (int _ = 0; _ < 100; ++_) {
                try {
                    Server = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    Server.Bind(new IPEndPoint(IPAddress.Parse(Address), Port));
                    Console.WriteLine($"构建UDP服务: {Address}:{Port}");
                    listenThread = new(new ThreadStart(ReciveMsg));
                    listenThread.IsBackground = true;
                    listenThread.Start();
                }
                catch (Exception e) {
                    Console.WriteLine(e);
                    continue;
                }
                break;
            }
        }
        public void Send(string msg, int TargetPort, string address = "127.0.0.1") {
            EndPoint TargetPoint = new IPEndPoint(IPAddress.Parse(address), TargetPort);
            Server.SendTo(Encoding.UTF8.GetBytes(msg), TargetPoint); 
        }
        public string? TryRecived() {
            // Each message is returned at most once, and one overwritten before the next poll is
            // lost.
            if (recived) {
                recived = false;
                return recivedMsg;
            }
            return null;
        }
        /// <summary>
        /// Runs on the background thread. Receive errors count only after a first success; after
        /// more than 10 in a row, or once the socket is disposed, the loop exits for good.
        /// </summary>
        public void ReciveMsg() {
            // ReceiveFrom fills this with each datagram's sender, and it starts as any address
            // with port 0.
            EndPoint LocalPoint = new IPEndPoint(IPAddress.Any, 0);
            while (true) {
                try {
                    byte[] buffers = new byte[10240];
                    int res = Server.ReceiveFrom(buffers, ref LocalPoint);
                    recivedMsg = Encoding.UTF8.GetString(buffers, 0, res);
                    recived = true;
                    Console.WriteLine("=> udp recived: " + recivedMsg);
                    connected = true;
                    unconnectedCnt = 0;
                }
                catch (Exception e) {
                    Console.Error.WriteLine(e);
                    if (e is ObjectDisposedException)
                        break;
                    if (connected == true) {
                        ++unconnectedCnt;
                    }
                    if (unconnectedCnt > 10)
                        break;
                }
                try
                {
                    // An interrupt raised here is swallowed, so the loop stops only through the
                    // ObjectDisposedException branch or the error count above.
                    Thread.Sleep(50);
                }
                catch { }
            }
        }

        public void Dispose() {
            listenThread.Interrupt();
            Server.Close();
            Server.Dispose();
        }
    }
}
