namespace LibCommon.Model
{
    /// <summary>
    /// Public fields for a trigger vibration binding: the bind type, its parameter string, and
    /// filter and scale bytes.
    /// </summary>
    public class TriggerVibModel
    {
        public TriggerVibBindType BindType;
        public string BindParams;
        public byte VibFilter;
        public byte PwmScal;
    }
}
