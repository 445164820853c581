namespace LibCommon.Utils
{
    /// <summary>
    /// Base of the config converters: the device id whose key ownership table applies to the
    /// config being read, set by the caller before a conversion.
    /// </summary>
    public class GamepadConfigBase
    {
        public static int CurrentDeviceId;
    }
}
