/*
 * Plain public fields describing one gamepad key: its id, name, position type, image resources and
 * display flags.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class GamePadKeyConfig
    {
        public int KeyId;
        public string KeyName;
        public KeyPosTypeEnum KeyPosType;
        public string ShowRes;
        public string MapShowRes;
        public bool IsShowPic = false;
        public bool IsShow;
    }
}
