/*
 * Helpers for a local port number: probe for a free port, write the chosen port to port.txt beside
 * the executable, and read a port from Service\port.txt under the same directory. The reader and
 * the writer use different files.
 */
using LibCommon.Services;
using System.IO;
using System;

namespace LibCommon.Utils
{
    public static class SocketClientManager
    {
        private static SocketClient _client;
        private static readonly string PortFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "port.txt");
        private static readonly string ReadPortFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service", "port.txt");

        /// <summary>
        /// The service's search: from 7777, at most 1000 ports further.
        /// </summary>
        public static int FindAvailablePort()
        {
            return FindAvailablePort(7777, 1000);
        }

        public static int FindAvailablePort(int initialPort, int retryTime)
        {
            int port = initialPort;

            // When retries run out, the last port is returned unchecked: starting at 7777 with
            // 1000 retries, if every port is busy the result is 8777.
            while (CommonUtils.IsPortInUse(port) && retryTime > 0)
            {
                port++;
                retryTime--;
            }

            return port;
        }

        public static void WritePortToFile(int port)
        {
            try
            {
                File.WriteAllText(PortFilePath, port.ToString());
                Console.WriteLine($"端口 {port} 已成功写入文件。");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"写入端口文件时发生错误: {ex.Message}");
            }
        }

        public static int ReadPort()
        {
            int port = 7777;
            if (File.Exists(ReadPortFilePath))
            {
                // Falls back to 7777 only when the file is missing; content that is not an integer
                // makes int.Parse throw.
                port = int.Parse(File.ReadAllText(ReadPortFilePath).Trim());
            }

            return port;
        }
    }
}
