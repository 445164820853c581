using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace TorsaRa.ViewModels.bs1
{
    /// <summary>
    /// The cooler connect page (BS1ConnectView): starts the cooler service and shows the connect
    /// progress dialog, which moves on to the cooler page once the device is open.
    /// </summary>
    internal class BS1ConnectViewModel : BindableBase, INavigationAware
    {
        /// <summary>The product the user picked on the unconnected page (BS1, BS2, BS2Pro).</summary>
        public static string ProductName;

        /// <summary>Reconnect: the dialog again, which goes on to the cooler page once it is open.</summary>
        public DelegateCommand ReconnectCmd => _ReconnectCmd ?? (_ReconnectCmd = new DelegateCommand(Connect));
        private DelegateCommand _ReconnectCmd;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Back from an open cooler's page: the dialog would navigate straight back to it.
            if (!BS1ConfigViewModel.IsDeviceOpen)
                Connect();
        }

        private static void Connect()
        {
            BS1ConfigViewModel.StartService();
            // The dialog is modal, so it opens after the navigation has finished.
            Application.Current.Dispatcher.BeginInvoke(() => MainWindowViewModel.GetInstance().ShowBS1ConnectProcessDialog());
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }
    }
}
