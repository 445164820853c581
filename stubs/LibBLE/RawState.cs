// Stand-in for LibBLE's RawState (the maker's BLE pad library, not served): the raw pad report
// fields that 007's GamePadController decodes. Compiled into 007.
namespace LibBLE.FrameHandler.BleGamepad
{
    public struct RawState
    {
        public uint dwPacketNumber;
        public GamePad Gamepad;

        public class GamePad
        {
            public ushort wButtons;
            public byte bLeftTrigger;
            public byte bRightTrigger;
            public short sThumbLX;
            public short sThumbLY;
            public short sThumbRX;
            public short sThumbRY;
            public byte byteButton1;
            public byte byteButton2;
            public byte byteButton3;
            public byte byteButton4;
            public byte byteButton5;
            public byte byteButton6;
        }
    }
}
