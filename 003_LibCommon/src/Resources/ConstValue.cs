/*
 * Defines an instruction record that pairs a type tag with an untyped parameter list, plus enums
 * for its tags, the player and mic LEDs, the trigger side and the trigger modes.
 */
namespace LibCommon.Resources
{
    public struct Instruction
    {
        public InstructionType type;
        /// <summary>
        /// Parameters are held as objects, so producer and consumer must agree on their order and
        /// types for each InstructionType. A default Instruction has type Invalid and null
        /// parameters.
        /// </summary>
        public object[] parameters;
    }

    public enum InstructionType
    {
        Invalid,
        TriggerUpdate,
        RGBUpdate,
        PlayerLED,
        TriggerThreshold,
        MicLED,
        PlayerLEDNewRevision,

        // Name used by the service for the same value.
        Trigger = TriggerUpdate,
    }
    public enum PlayerLEDNewRevision
    {
        One,
        Two,
        Three,
        Four,
        Five,
        AllOff
    }
    public enum MicLEDMode
    {
        On,
        Pulse,
        Off
    }
    public enum Trigger
    {
        /// <summary>
        /// Invalid is 0, so an unset Trigger names neither side.
        /// </summary>
        Invalid,
        Left,
        Right
    }

    public enum TriggerMode
    {
        Normal,
        GameCube,
        VerySoft,
        Soft,
        Hard,
        VeryHard,
        Hardest,
        Rigid,
        VibrateTrigger,
        Choppy,
        Medium,
        VibrateTriggerPulse,
        CustomTriggerValue,
        Resistance,
        Bow,
        Galloping,
        SemiAutomaticGun,
        AutomaticGun,
        Machine,
        LannomexValue,
    }

    public enum CustomTriggerValueMode
    {
        OFF,
        Rigid,
        RigidA,
        RigidB,
        RigidAB,
        Pulse,
        PulseA,
        PulseB,
        PulseAB,
        VibrateResistance,
        VibrateResistanceA,
        VibrateResistanceB,
        VibrateResistanceAB,
        VibratePulse,
        VibratePulseA,
        VibratePulsB,
        VibratePulseAB,
    }
}
