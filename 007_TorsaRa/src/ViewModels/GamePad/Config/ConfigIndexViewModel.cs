using System;
using System.Windows;
using TorsaRa.Common;
using TorsaRa.Common.Extensions;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using TorsaRa.Views.GamePad.Config;
using TorsaRa.Common.DataManager;

namespace TorsaRa.ViewModels.GamePad.Config;

class ConfigIndexViewModel : BaseGamePadModel, IDialogAware, IConfigureService
{
    private bool isDefaultSelect = false;
    public bool IsDefaultSelect
    {
        get => isDefaultSelect;
        set
        {
            if (isDefaultSelect == value) return;
            isDefaultSelect = value;
            OnPropertyChanged(nameof(IsDefaultSelect));
        }
    }

    private IRegionManager regionManager;

    /// <summary>
    /// Static, so every instance shares one journal.
    /// </summary>
    public static IRegionNavigationJournal journal;
    public ConfigIndexViewModel(IContainerProvider containerProvider, IRegionManager _regionManager) : base(containerProvider)
    {
        // The config selected on the local page, the one the key page's view model lists too.
        SelGameConfig = App.SelGameConfig;
    }

    /// <summary>
    /// The trigger and LED pages of the pad's model, the ones InitPageInstance chose and
    /// InitUIData loads (view names follow the view models').
    /// </summary>
    public string TriggerViewName => CurrentTriggerViewModel.GetType().Name.Replace("ViewModel", "View");
    public string BasicViewName => CurrentBasicViewModel.GetType().Name.Replace("ViewModel", "View");

    public string Title => "Title";

    public event Action<IDialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    /// The config region must already be registered in ConfigIndexView.regionManagers, or the
    /// lookup fails.
    /// </summary>
    public void Configure()
    {
        ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate(PrismManager.KeyView);
        InitUIData();
    }

    public void OnDialogClosed()
    {
       
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        
    }


    private DelegateCommand<string> _GoNavCommand;
    public DelegateCommand<string> GoNavCommand =>
        _GoNavCommand ?? (_GoNavCommand = new DelegateCommand<string>(ExecuteGoNav));

    /// <summary>
    /// nav is the view name to show; it targets the same region as Configure. A page shown for
    /// the first time makes its view model, the newest one, so InitUIData, which fills the
    /// trigger and LED view models from getInstance(), runs after it, as the local page reloads
    /// on a tab change.
    /// </summary>
    void ExecuteGoNav(string nav)
    {
        ConfigIndexView.regionManagers.Regions[PrismManager.ConfigManagerRegionName].RequestNavigate(nav);
        InitUIData();
    }

    private DelegateCommand _GoBackCommand;
    public DelegateCommand GoBackCommand =>
        _GoBackCommand ?? (_GoBackCommand = new DelegateCommand(ExecuteGoBack));

    /// <summary>
    /// Does nothing while journal is null or has no earlier entry.
    /// </summary>
    void ExecuteGoBack()
    {
        if (journal != null && journal.CanGoBack)
            journal.GoBack();
    }
}
