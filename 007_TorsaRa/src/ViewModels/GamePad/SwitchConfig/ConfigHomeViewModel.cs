/*
 * Empty class with only a parameterless constructor and no other members.
 */
namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class ConfigHomeViewModel
    {
        public ConfigHomeViewModel()
        {
        }

    }
}
