/*
 * Navigates the config manager region to the view name passed as the command parameter.
 */
using TorsaRa.Common.Extensions;
using TorsaRa.Views.GamePad.Config;
using Prism.Commands;
using Prism.Regions;

namespace TorsaRa.ViewModels.GamePad.Config
{
    class ManagerIndexViewModel
    {
        private DelegateCommand<string> _GoNavCommand;
        public DelegateCommand<string> GoNavCommand
        {
            get
            {
                return _GoNavCommand ?? (_GoNavCommand = new DelegateCommand<string>(ExecuteGoNav));
            }
        }

        void ExecuteGoNav(string nav)
        {
            // The static region manager on ConfigIndexView must be set and must hold this region,
            // or the indexer throws.
            ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate(nav);
        }
    }
}
