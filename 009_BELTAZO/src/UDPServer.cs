/*
 * Sends UDP datagrams to a port on the local machine. The constructor stores the port and connects
 * a UdpClient to that port, so later sends need no address. Connection errors are written to the
 * console and not rethrown. The public byte-array Send passes exceptions to the caller, while the
 * private string Send encodes text as ASCII, logs failures, and calls Connect again on
 * ObjectDisposedException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace BELTAZO
{
    public class UDPServer
    {
        private readonly UdpClient _senderClient;

        private readonly int _spacePort;

        public UDPServer(int portNum)
        {
            _spacePort = portNum;
            // Connect later sets the default remote endpoint that both Send overloads use.
            _senderClient = new UdpClient();

            Connect();
        }

        private void Connect()
        {
            Console.WriteLine("used port number is {0}", _spacePort);
            var endPoint = new IPEndPoint(IPAddress.Loopback, _spacePort);
            try
            {
                _senderClient.Connect(endPoint);
            }
            catch (Exception e)
            {
                Console.Write("Error Connecting: ");
                if (e is SocketException)
                    Console.WriteLine("Couldn't Access Port. " + e.Message);
                else if (e is ObjectDisposedException)
                    Console.WriteLine("Connection Object Closed. Restart the Application.");
                else
                    Console.WriteLine("Unknown Error: " + e.Message);
            }
        }

        public void Send(byte[] data)
        {
            // With no try block here, socket errors go to the caller.
            _senderClient.Send(data, data.Length);
        }

        private void Send(string data)
        {
            // ASCII encoding turns any non-ASCII character into '?'.
            var convData = Encoding.ASCII.GetBytes(data);
            try
            {
                _senderClient.Send(convData, convData.Length);
            }
            catch (Exception e)
            {
                Console.Write("Error Sending Message: ");
                if (e is SocketException)
                    Console.WriteLine("Couldn't Access Port. " + e.Message);
                else if (e is ObjectDisposedException)
                {
                    Console.WriteLine("Connection closed. Restarting...");

                    // This reuses the same client, so if it was disposed, Connect fails again and
                    // logs that error.
                    Connect();
                }
                else
                    Console.WriteLine("Unknown Error: " + e.Message);
            }
        }

        public void Close()
        {
            _senderClient.Close();
        }
    }
}
