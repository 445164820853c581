using Prism.Commands;
using Prism.Mvvm;

namespace TorsaRa.ViewModels.Dialog
{
    /// <summary>
    /// View model of the popup test window: keeps the item picked in its second list.
    /// </summary>
    public class TextViewModel : BindableBase
    {
        private object _selectedItem;
        public object SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        private DelegateCommand<object> _itemSelectedCommand;
        public DelegateCommand<object> ItemSelectedCommand => _itemSelectedCommand ??= new DelegateCommand<object>(item => SelectedItem = item);
    }
}
