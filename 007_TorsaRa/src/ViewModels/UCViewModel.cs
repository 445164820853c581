/*
 * An empty view model with only a parameterless constructor.
 */
namespace TorsaRa.ViewModels
{
    class UCViewModel
    {
        public UCViewModel()
        {

        }

    }
}
