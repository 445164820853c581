/*
 * Declares an empty view model class whose constructor does nothing.
 */
namespace TorsaRa.ViewModels.GamePad.Config;

public class BasicViewModel
{
    public BasicViewModel()
    {
    }
}
