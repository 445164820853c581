namespace TorsaRa.Common.Services.Api
{
    /// <summary>
    /// A firmware release as the firmware service answers it; ShowName, ShowPicRes and
    /// DeviceType are filled in by the app for the upgrade windows.
    /// </summary>
    public class FirmwareApiModel
    {
        public string url { get; set; }
        public string title { get; set; }
        public string desc { get; set; }
        public string version { get; set; }
        public ForceUpgradeTypeEnum ForceUpgradeType { get; set; }
        public UpgradeDeviceTypeEnum DeviceType { get; set; }
        public string ShowName { get; set; }
        public string ShowPicRes { get; set; }
    }
}
