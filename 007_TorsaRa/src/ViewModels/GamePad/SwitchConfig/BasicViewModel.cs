/*
 * An empty view model with one parameterless constructor and no state.
 */
namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class BasicViewModel
    {
        public BasicViewModel()
        {
        }
    }
}
