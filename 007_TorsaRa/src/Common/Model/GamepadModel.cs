/*
 * Carries one gamepad's identity, firmware and connection details as auto-properties with no
 * logic; strings start null, numbers at zero and IsConnect false.
 */
using System;

namespace TorsaRa.Common.Model
{
    public class GamepadModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShowName { get; set; }
        public string CpuType { get; set; }

        public byte MucType { get; set; }
        public string FirmName { get; set; }
        public string FirmwareVersion { get; set; }
        public String DeviceType { get; set; }
        public bool IsConnect { get; set; }
        public string ConnectStatusString { get; set; }
        public string Mode { get; set; }
        public int dataLength { get; set; }
    }
}
