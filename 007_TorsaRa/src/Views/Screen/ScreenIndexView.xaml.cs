/*
 * Screen page host whose behaviour depends on how often it has loaded. On the first Loaded it
 * navigates the ScreenMainRegionName region to the animation settings view and calls
 * GamePadScreenInfoService.GetScreenInfoSendEventMsg. It then sets the view model's two button
 * flags and runs InitData. Each later Loaded instead runs InitData again and executes the
 * animation button's command. CountTimes separates the two cases and lives as long as this view
 * instance.
 */
using TorsaRa.Common.Extensions;
using TorsaRa.Common.Services.Protocol;
using TorsaRa.ViewModels.Screen;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;

namespace TorsaRa.Views.Screen
{
    /// <summary>
    /// ScreenIndexView.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenIndexView : UserControl
    {
        readonly IRegionManager _regionManager;

        /// <summary>
        /// Counts Loaded events on this instance; a value of 1 marks the first load.
        /// </summary>
        private int CountTimes { get; set; }
        public ScreenIndexView(IRegionManager regionManager)
        {
            _regionManager = regionManager;
            InitializeComponent();


        }

        private void OnLoaded(object sender, EventArgs e)
        {
            CountTimes++;
            if (CountTimes > 1)
            {
                ScreenIndexViewModel.GetInstance().InitData();
                // Runs the animation button's command, returning to the animation page as if it
                // were clicked (a raised Click event does not run a command).
                mNavigateAnimation.Command.Execute(mNavigateAnimation.CommandParameter);
            }
            else
            {
                // With no region manager, the first load navigates nowhere and touches no
                // view-model state.
                if (_regionManager != null)
                {
                    //pageScreenFrame导航内容至动画页面 
                    _regionManager.Regions[PrismManager.ScreenMainRegionName].RequestNavigate(PrismManager.AnimationSettingView);

                    GamePadScreenInfoService.GetScreenInfoSendEventMsg();
                    if (ScreenIndexViewModel.GetInstance() != null)
                    {
                        // Flags are set before InitData runs.
                        ScreenIndexViewModel.GetInstance().IsButtonPressed = true;
                        ScreenIndexViewModel.GetInstance().IsButtonPressed2 = false;
                        ScreenIndexViewModel.GetInstance().InitData();
                    }
                }
            }

        }

        private void pageScreenFrame_Navigated(object sender, NavigationEventArgs e)
        {
        }
    }
}
