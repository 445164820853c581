/*
 * Finds the serial port that belongs to a USB device with a given vendor and product ID.
 * GetPortWithVidPid walks the system's port names, and GetPortDetails asks WMI for the Plug and
 * Play entity whose caption names each port. ExtractId pulls the hex IDs from that entity's WMI
 * path text. The first port whose IDs both match is returned, or null if none does.
 */
using LibCommon.Utils;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace TorsaRa.Common.Services;

public class SerialPortManager
{
    // 用于获取指定VID和PID的串口设备端口名
    public static SerialPortDetails GetPortWithVidPid(string targetVid, string targetPid)
    {
        string[] ports = SerialPort.GetPortNames();

        foreach (string port in ports)
        {
            SerialPortDetails portDetails = GetPortDetails(port);

            // This is plain string equality, so the targets must use the same letter case as the
            // device ID: "1a86" does not match an extracted "1A86".
            if (portDetails != null && portDetails.VID == targetVid && portDetails.PID == targetPid)
            {
                return portDetails;
            }
        }

        return null;
    }

    // 获取指定串口设备的详细信息
    private static SerialPortDetails GetPortDetails(string portName)
    {
        // Backslashes and single quotes are escaped so the name fits inside the quoted WQL
        // pattern. For COM3 the pattern is '%(COM3)%', which matches a caption such as "USB Serial
        // Device (COM3)".
        string escapedPortName = portName?.Replace("\\", "\\\\").Replace("'", "\\'");
        using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"ROOT\\CIMV2", $"SELECT * FROM Win32_PnPEntity WHERE Caption LIKE '%({escapedPortName})%'"))
        {
            foreach (ManagementObject device in searcher.Get())
            {
                string caption = device["Caption"].ToString();
                string deviceId = device.ToString();      // basic device info

                string vid = ExtractId(deviceId, "VID_");
                string pid = ExtractId(deviceId, "PID_");

                if (!string.IsNullOrEmpty(vid) && !string.IsNullOrEmpty(pid))
                {
                    return new SerialPortDetails
                    {
                        PortName = portName,
                        VID = vid,
                        PID = pid
                    };
                }
            }
        }

        return null;
    }

    // 从源字符串中提取ID
    private static string ExtractId(string source, string idIdentifier)
    {
        // The doubled braces yield {4}, so exactly four hex digits after the prefix are captured
        // as group 1. In "USB\VID_1A86&PID_7523" the prefix "PID_" yields "7523", and no match
        // gives null.
        Regex regex = new Regex($"{idIdentifier}([0-9A-Fa-f]{{4}})");
        Match match = regex.Match(source);
        const int matchTargetIndex = 1;

        if (match.Success)
        {
            return match.Groups[matchTargetIndex].Value;
        }

        return null;
    }
}

// 串口设备的详细信息
public class SerialPortDetails
{
    public string PortName { get; set; }
    public string VID { get; set; }
    public string PID { get; set; }
}
