namespace TorsaRa.Common.Constant
{
    /// <summary>
    /// Tabs of the config page by index; tab 0 is the overview, which has no restore.
    /// </summary>
    public enum VisibleConfigType
    {
        KeyMapping = 1,
        JoyMapping = 2,
        MotionMapping = 3,
        TriggerMapping = 4,
        Basic = 5
    }
}
