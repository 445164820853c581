namespace LibCommon.Enums
{
    /// <summary>Device family of the XInput pad in use (Constant.CURRENT_DEVICE_TYPE).</summary>
    public enum DeviceType
    {
        Hori_Standard,
        Hori_Apex3,
        Hori_Standard_Pro,
        Hori_K1
    }
}
