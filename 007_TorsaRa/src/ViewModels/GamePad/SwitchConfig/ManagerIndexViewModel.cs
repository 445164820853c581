/*
 * Navigates the configuration manager region to the view named by the command parameter, using the
 * region manager held statically by ConfigIndexView. The command is created on first use and then
 * reused.
 */
using TorsaRa.Common.Extensions;
using TorsaRa.Views.GamePad.SwitchConfig;
using Prism.Commands;
using Prism.Regions;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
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
            Views.GamePad.Config.ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate(nav);
        }
    }
}
