using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace LibCommon.Utils
{
    public static class CommonUtils
    {
        /// <summary>Output lines of the flasher started by StartProgress(exe, bin) or StartWeltaRexProgress.</summary>
        public static event Action<string> OnOutputReceived;

        public static Process weltarexProcess;

        /// <summary>True when a UDP or TCP listener holds the port on this machine.</summary>
        public static bool IsPortInUse(int port)
        {
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            return properties.GetActiveUdpListeners().Any(e => e.Port == port)
                   || properties.GetActiveTcpListeners().Any(e => e.Port == port);
        }

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long GetUnixTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Each byte as two hex digits followed by ':', e.g. "80:0A:". KeyCountService.GetBytesByString
        /// reads this form back.
        /// </summary>
        public static string byteToHexString(this byte[] bytes)
        {
            if (bytes == null) return "";
            var sb = new StringBuilder(bytes.Length * 3);
            foreach (var b in bytes)
            {
                sb.Append(b.ToString("X2")).Append(':');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Starts a program (a game, an installer) through the shell. Returns false when it cannot
        /// be started.
        /// </summary>
        public static bool StartProgress(string fileName)
        {
            try
            {
                Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
                return true;
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Runs a flasher with the firmware file as its argument; each line it prints goes to
        /// OnOutputReceived.
        /// </summary>
        public static bool StartProgress(string exeFullPath, string binFullPath)
        {
            return RunWithOutput(exeFullPath, $"\"{binFullPath}\"") != null;
        }

        /// <summary>Runs the WELTAREX burn tool with the firmware file and the page to write.</summary>
        public static bool StartWeltaRexProgress(string toolFullPath, string binFullPath, string page)
        {
            weltarexProcess = RunWithOutput(toolFullPath, $"\"{binFullPath}\" {page}");
            return weltarexProcess != null;
        }

        private static Process RunWithOutput(string fileName, string arguments)
        {
            try
            {
                var process = new Process
                {
                    StartInfo = new ProcessStartInfo(fileName, arguments)
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    },
                    EnableRaisingEvents = true
                };
                process.OutputDataReceived += (s, e) => { if (e.Data != null) OnOutputReceived?.Invoke(e.Data); };
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) OnOutputReceived?.Invoke(e.Data); };
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                return process;
            }
            catch (Exception e)
            {
                FLog.LogException(e);
                return null;
            }
        }
    }
}
