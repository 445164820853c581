/*
 * Navigation view model for the screen section: each navigation to it refreshes the base data,
 * marks the main window's third tab and reloads gamepad page data. Leaving is always allowed, and
 * GetInstance returns the most recently constructed instance.
 */
using TorsaRa.Common.DataManager;
using TorsaRa.Views.Screen;
using LibCommon.Utils;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;

namespace TorsaRa.ViewModels.Screen
{
    public class ScreenIndexViewModel : BaseModel,IConfirmNavigationRequest,INavigationAware
    {
        public ScreenIndexViewModel(IContainerProvider containerProvider, IRegionManager regionManager) : base(containerProvider, regionManager)
        {
            // The two button flags start with the first tab pressed.
            NavigateCommand = new DelegateCommand<string>(OnNavigateTo);
            IsButtonPressed = true;
            IsButtonPressed2 = false;
            instance = this;
        }
        /// <summary>
        /// Calls the callback with true, so navigation away is never blocked.
        /// </summary>
        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            var isButtonAllowedWork = true;

            continuationCallback.Invoke(isButtonAllowedWork);
        }
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            InitData();
            MainWindowViewModel.GetInstance().IsMainTabIndex3 = true;
            MainWindowViewModel.GetInstance().UpdateLocalGamePadPageData();
        }
        /// <summary>
        /// Returning true makes the region reuse this instance, and InitData runs here as well as
        /// in OnNavigatedTo.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            InitData();

            return true;
        }
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }


        /// <summary>
        /// Each construction overwrites it, so GetInstance is null until one is built.
        /// </summary>
        public static ScreenIndexViewModel instance;

        public static ScreenIndexViewModel GetInstance()
        {
            return instance;
        }





        private DelegateCommand<string> navigateCommand;
        public DelegateCommand<string> NavigateCommand
        {
            get => navigateCommand;
            private set
            {
                if (Equals(navigateCommand, value))
                    return;
                navigateCommand = value;
                OnPropertyChanged(nameof(NavigateCommand));
            }
        }
    }
}
