namespace TorsaRa.Assets.Localization.Language
{
    /// <summary>
    /// Display text of an adaptive trigger mode (AutoTrigger.Mode, 0 to 5) in the app's language.
    /// </summary>
    public static class TriggerResources
    {
        public static string GetTriggerMode(int mode)
        {
            return string.Format(StrResources.Trigger_Mode, mode + 1);
        }
    }
}
