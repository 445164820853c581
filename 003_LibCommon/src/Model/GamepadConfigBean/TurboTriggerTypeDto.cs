/*
 * An id paired with a display name for a turbo trigger type.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class TurboTriggerTypeDto
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
