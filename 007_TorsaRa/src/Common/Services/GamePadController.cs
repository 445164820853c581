/*
 * Turns a raw gamepad input report into immutable state structs for buttons, D-pad, thumbsticks
 * and triggers. GetState copies six button bytes from the report into a RawState and passes it to
 * the GamePadState constructor, which tests single bits of those bytes to set each button to
 * Pressed or Released. Thumbstick and trigger values are not taken from the report and stay at
 * zero. The small structs hold values set once in their internal constructors and expose them
 * through read-only properties.
 */
using LibBLE.FrameHandler.BleGamepad;
using LibCommon.Utils;

namespace TorsaRa.Common.Services
{
    /// <summary>
    /// Holds one state per button; values are set only by the constructor and have no setters.
    /// </summary>
    public struct GamePadButtons
    {
       
        private ButtonState start;
        private ButtonState select;

        private ButtonState leftStick;
        private ButtonState rightStick;

        private ButtonState leftShoulder;
        private ButtonState rightShoulder;

        private ButtonState guide;

        private ButtonState a;
        private ButtonState b;
        private ButtonState x;
        private ButtonState y;

        private ButtonState c;
        private ButtonState z;

        private ButtonState m1;
        private ButtonState m2;
        private ButtonState m3;
        private ButtonState m4;
        private ButtonState m5;
        private ButtonState m6;

        private ButtonState lt;
        private ButtonState rt;

        private ButtonState menu;
        private ButtonState home;
        private ButtonState back;



        /// <summary>
        /// Arguments are positional: GamePadState passes them in exactly this order, so reordering
        /// the parameters moves buttons onto the wrong bits without any error.
        /// </summary>
        internal GamePadButtons(
            ButtonState start,  ButtonState select,
            ButtonState leftStick, ButtonState rightStick,
            ButtonState leftShoulder, ButtonState rightShoulder,
            ButtonState guide,
            ButtonState a, ButtonState b, ButtonState x, ButtonState y,

            ButtonState c, ButtonState z,

            ButtonState m1, ButtonState m2, ButtonState m3, ButtonState m4, ButtonState m5, ButtonState m6,

            ButtonState lt, ButtonState rt,

            ButtonState menu, ButtonState home, ButtonState back
            )
        {
            this.start = start;
            this.select = select;
            this.leftStick = leftStick;
            this.rightStick = rightStick;
            this.leftShoulder = leftShoulder;
            this.rightShoulder = rightShoulder;
            this.guide = guide;
            this.a = a;
            this.b = b;
            this.x = x;
            this.y = y;
            this.c = c;
            this.z = z;
            this.m1 = m1;
            this.m2 = m2;
            this.m3 = m3;
            this.m4 = m4;
            this.m5 = m5;
            this.m6 = m6;
     

            this.lt = lt;
            this.rt = rt;

            this.menu = menu;
            this.home = home;
            this.back = back;
        }

        public ButtonState Start => start;
        public ButtonState Back => back;

        public ButtonState LeftStick => leftStick;
        public ButtonState RightStick => rightStick;

        public ButtonState LeftShoulder => leftShoulder;
        public ButtonState RightShoulder => rightShoulder;

        public ButtonState Guide => guide;

        public ButtonState A => a;
        public ButtonState B => b;
        public ButtonState X => x;
        public ButtonState Y => y;
        public ButtonState C => c;
        public ButtonState Z => z;

        public ButtonState M1 => m1;
        public ButtonState M2 => m2;
        public ButtonState M3 => m3;
        public ButtonState M4 => m4;
        public ButtonState M5 => m5;
        public ButtonState M6 => m6;

    }
    /// <summary>
    /// D-pad directions, read from the low four bits of byteButton1.
    /// </summary>
    public struct GamePadDPad
    {
        private ButtonState up;
        private ButtonState down;
        private ButtonState left;
        private ButtonState right;

        internal GamePadDPad(ButtonState up, ButtonState down, ButtonState left, ButtonState right)
        {
            this.up = up;
            this.down = down;
            this.left = left;
            this.right = right;
        }

        public ButtonState Up { get { return up; } }
        public ButtonState Down { get { return down; } }
        public ButtonState Left { get { return left; } }
        public ButtonState Right { get { return right; } }
    }

    /// <summary>
    /// Left and right stick axes as floats; GamePadState always builds it with default values.
    /// </summary>
    public struct GamePadThumbSticks
    {
        public struct StickValue
        {
            private float x;
            private float y;

            internal StickValue(float x, float y)
            {
                this.x = x;
                this.y = y;
            }

            public float X { get { return x; } }
            public float Y { get { return y; } }
        }

        private StickValue left;
        private StickValue right;

        internal GamePadThumbSticks(StickValue left, StickValue right)
        {
            this.left = left;
            this.right = right;
        }

        public StickValue Left { get { return left; } }
        public StickValue Right { get { return right; } }
    }

    /// <summary>
    /// Trigger values; GamePadState leaves both at 0.
    /// </summary>
    public struct GamePadTriggers
    {
        private float left;
        private float right;

        internal GamePadTriggers(float left, float right)
        {
            this.left = left;
            this.right = right;
        }

        public float Left { get { return left; } }
        public float Right { get { return right; } }
    }

    /// <summary>
    /// Snapshot of one input report, built from a RawState by its public constructor.
    /// </summary>
    public struct GamePadState
    {
        private bool isConnected;
        private uint packetNumber;

        private GamePadButtons buttons;
        private GamePadDPad dPad;
        private GamePadThumbSticks thumbSticks;
        private GamePadTriggers triggers;

        /// <summary>
        /// The four D-pad masks are cast to byte and tested against byteButton1.
        /// </summary>
        private enum ButtonsConstants
        {
            DPadUp = 0x00000001,
            DPadDown = 0x00000002,
            DPadLeft = 0x00000004,
            DPadRight = 0x00000008,
            Start = 0x00000010,
            Back = 0x00000020,
            LeftThumb = 0x00000040,
            RightThumb = 0x00000080,
            LeftShoulder = 0x0100,
            RightShoulder = 0x0200,
            Guide = 0x0400,
            A = 0x1000,
            B = 0x2000,
            X = 0x4000,
            Y = 0x8000
        }

        /// <summary>
        /// Decodes rawState into button and D-pad states, one bit per button. For example, a
        /// byteButton1 value of 0x11 has bits 1 and 16 set, so D-pad up and A read as Pressed and
        /// every other button taken from byteButton1 reads as Released. Guide is always Released.
        /// </summary>
        public GamePadState(
            bool isConnected, RawState rawState)
        {
            this.isConnected = isConnected;

            // For a disconnected pad the packet number, the word button field, both triggers and
            // all thumb axes are zeroed before decoding.
            if (!isConnected)
            {
                rawState.dwPacketNumber = 0;

                rawState.Gamepad.wButtons = 0;

                rawState.Gamepad.bLeftTrigger = 0;
                rawState.Gamepad.bRightTrigger = 0;

                rawState.Gamepad.sThumbLX = 0;
                rawState.Gamepad.sThumbLY = 0;
                rawState.Gamepad.sThumbRX = 0;
                rawState.Gamepad.sThumbRY = 0;

               
            }

            packetNumber = rawState.dwPacketNumber;

            // ref是将一个变量传递到方法中，这样在方法返回后，这个变量的修改依然有效
            ref GamePadState ggbuttons = ref this;

            // Start, Y, both shoulders, both stick clicks, lt and rt come from byteButton2;
            // select, A, B and X from byteButton1; C, Z and M1 to M6 from byteButton6 bits 1
            // through 128; menu, home and back from byteButton5 bits 1, 8 and 16.
            ggbuttons.buttons = new GamePadButtons(
                (rawState.Gamepad.byteButton2 & 2) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & 64) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton2 & 64) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton2 & 128) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton2 & 4) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton2 & 8) == 0 ? ButtonState.Released : ButtonState.Pressed,

                ButtonState.Released,

                (rawState.Gamepad.byteButton1 & 16) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & 32) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & 128) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton2 & 1) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton6 & 1) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 2) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton6 & 4) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 8) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 16) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 32) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 64) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton6 & 128) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton2 & 16) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton2 & 32) == 0 ? ButtonState.Released : ButtonState.Pressed,

                (rawState.Gamepad.byteButton5 & 1) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton5 & 8) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton5 & 16) == 0 ? ButtonState.Released : ButtonState.Pressed
                );

            // DPad
            ggbuttons.dPad = new GamePadDPad(

                (rawState.Gamepad.byteButton1 & (byte)ButtonsConstants.DPadUp) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & (byte)ButtonsConstants.DPadDown) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & (byte)ButtonsConstants.DPadLeft) == 0 ? ButtonState.Released : ButtonState.Pressed,
                (rawState.Gamepad.byteButton1 & (byte)ButtonsConstants.DPadRight) == 0 ? ButtonState.Released : ButtonState.Pressed

                );


            // Default struct values, so both sticks read 0 on X and Y and both triggers read 0.
            thumbSticks = new GamePadThumbSticks();

            triggers = new GamePadTriggers();

        }


        /// <summary>
        /// Taken from rawState.dwPacketNumber; zero for a disconnected pad.
        /// </summary>
        public uint PacketNumber { get { return packetNumber; } }

        public bool IsConnected { get { return isConnected; } }

        public GamePadButtons Buttons { get { return buttons; } }
        public GamePadDPad DPad { get { return dPad; } }
        public GamePadTriggers Triggers { get { return triggers; } }
        public GamePadThumbSticks ThumbSticks { get { return thumbSticks; } }
    }


    public class GamePadController
    {
        /// <summary>
        /// Needs a report of at least 10 bytes: bytes 4 to 9 become the six button bytes, and a
        /// shorter array throws IndexOutOfRangeException. Bytes 0 to 3 are not read. For example,
        /// data[9] = 0x05 sets bits 1 and 4 of byteButton6, so C and M1 read as Pressed.
        /// </summary>
        public static GamePadState GetState(byte[] data )
        {
           
                RawState rawState = new RawState();


                rawState.Gamepad = new RawState.GamePad();

                rawState.Gamepad.byteButton1 = data[4];//1 键值码
                rawState.Gamepad.byteButton2 = data[5];//2 键值码
                rawState.Gamepad.byteButton3 = data[6];//3 键值码
                rawState.Gamepad.byteButton4 = data[7];//4 键值码
                rawState.Gamepad.byteButton5 = data[8];//5 键值码
                rawState.Gamepad.byteButton6 = data[9];//6 键值码

                // The pad is always reported as connected, so no fields are zeroed.
                GamePadState gamepadState = new GamePadState(true, rawState);
          
                return gamepadState;

        }

        public static void SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor)
        {



        }

    }
}
