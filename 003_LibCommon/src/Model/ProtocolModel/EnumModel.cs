/*
 * Declares two enums. In the image-transfer status, Transmitting is 0 and so the default. The menu
 * functions run from OpenApp at 0 to MOUSE_WHEEL_DOWN_BUTTON at 16, followed by alias names.
 */
namespace LibCommon.Model.ProtocolModel
{
    public enum PicCBStatusEnum
    {
        Transmitting,
        Success, 
        TimeOut
    }
    public enum MenuFuncEnum
    {
        OpenApp,
        ADD_VOLUME,
        SUB_VOLUME,
        PLAY_NEXT,
        PLAY_BEFORE,
        ADD_BRIGHT,
        SUB_BRIGHT,
        PLAY_PAUSE,
        NULL,
        XBOXGAMEBAR,
        MOUSE_LEFTB_BUTTON,
        MOUSE_RIGHT_BUTTON,
        MOUSE_MID_BUTTON,
        MOUSE_FORWARD_BUTTON,
        MOUSE_BACK_BUTTON,
        MOUSE_WHEEL_UP_BUTTON,
        MOUSE_WHEEL_DOWN_BUTTON,

        // Names used by the app's menu lists for the same values. VolumeUp/VolumeDown are the
        // entries labelled mouse wheel up/down there.
        OpenAppBtn = OpenApp,
        LeftCilck = MOUSE_LEFTB_BUTTON,
        MOUSE_LEFT_CLICK = MOUSE_LEFTB_BUTTON,
        RightCilck = MOUSE_RIGHT_BUTTON,
        MOUSE_RIGHT_CLICK = MOUSE_RIGHT_BUTTON,
        MiddleCilck = MOUSE_MID_BUTTON,
        MOUSE_MID_CLICK = MOUSE_MID_BUTTON,
        MOUSE_WHEEL_UP = MOUSE_WHEEL_UP_BUTTON,
        /// <summary>
        /// VolumeUp is 15 and VolumeDown is 16, the mouse-wheel values, not ADD_VOLUME (1) or
        /// SUB_VOLUME (2).
        /// </summary>
        VolumeUp = MOUSE_WHEEL_UP_BUTTON,
        MOUSE_WHEEL_DOWN = MOUSE_WHEEL_DOWN_BUTTON,
        VolumeDown = MOUSE_WHEEL_DOWN_BUTTON
    }
}
