/*
 * Drives the configuration index page. Navigation requests go to the ConfigManagerRegionName
 * region of the region manager held statically on ConfigIndexView, and back navigation uses a
 * static journal. The class also implements IDialogAware and IConfigureService: Configure opens
 * KeyView, and the dialog hooks allow closing at any time.
 */
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using TorsaRa.Views.GamePad.Config;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class ConfigIndexViewModel : BaseGamePadModel, IDialogAware, IConfigureService
    {
        public ConfigIndexViewModel(IContainerProvider containerProvider, IRegionManager _regionManager) : base(containerProvider)
        {

        }

        private bool isDefaultSelect;
        public bool IsDefaultSelect
        {
            get
            {
                return isDefaultSelect;
            }
            set
            {
                if (isDefaultSelect == value)
                    return;

                isDefaultSelect = value;
                OnPropertyChanged(nameof(this.IsDefaultSelect));
            }
        }

        #region 右键菜单
        /// <summary>
        /// 右键菜单跳转
        /// </summary>
        public static IRegionNavigationJournal journal;
        private IRegionManager regionManager;
        #endregion
        public String Title { get { return "Title"; } }

        public event Action<IDialogResult> RequestClose;

        public bool CanCloseDialog()
        {
            // Lets the dialog close at any time.
            return true;
        }

        public void Configure()
        {
            // Shows KeyView as the starting page of the configuration region.
            ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate(PrismManager.KeyView);

        }

        public void OnDialogClosed()
        {
        }
       
        public void OnDialogOpened(IDialogParameters parameters)
        {
        }

        private DelegateCommand<string> _GoNavCommand;
        /// <summary>
        /// 切换视图页面
        /// </summary>
        public DelegateCommand<string> GoNavCommand => _GoNavCommand ?? (_GoNavCommand = new DelegateCommand<string>(ExecuteGoNav));

        void ExecuteGoNav(string nav)
        {
            // nav names the view to show. The region is looked up anew on each call.
            var parent = ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName];
            parent.RequestNavigate(nav);
        }
        

        private DelegateCommand _GoBackCommand;
        public DelegateCommand GoBackCommand => _GoBackCommand ?? (_GoBackCommand = new DelegateCommand(ExecuteGoBack));
        void ExecuteGoBack()
        {
            // Does nothing until the shared static journal has been assigned, or when it has no
            // earlier entry.
            if (journal!=null)
                if (journal.CanGoBack) journal.GoBack();
        }
    }
}
