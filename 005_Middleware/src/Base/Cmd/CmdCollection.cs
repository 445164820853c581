/*
 * Holds pending command flags for opening or closing BLE and a device id to open; Clear resets all
 * three to false or empty.
 */
namespace Middleware.Base.Cmd
{
    public class CmdCollection
    {
        public bool OpenBLECmd { get; set; }

        public bool CloseBLECmd { get; set; }

        public string OpenDeviceDevId { get; set; }

        public CmdCollection()
        {
            Clear();
            OpenDeviceDevId = "";
        }

        public void Clear()
        {
            OpenBLECmd = false;
            CloseBLECmd = false;
            OpenDeviceDevId = "";
        }
    }
}
