/*
 * Declares an empty internal view model class with no members.
 */
namespace TorsaRa.ViewModels.GamePad.Config;

internal class ConfigHomeViewModel
{

}
