using System.Collections.ObjectModel;
using System.Windows;
using Prism.Mvvm;
using TorsaRa.Common.Model.GamepadTest;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// The pad test page: one sector per stick direction, shown while the stick points there.
    /// GetInstance is null until the page has been made.
    /// </summary>
    public class GamepadTestViewModel : BindableBase
    {
        private static GamepadTestViewModel instance;

        public ObservableCollection<Sector> Sectors { get; } = new ObservableCollection<Sector>();

        public GamepadTestViewModel()
        {
            instance = this;
        }

        public static GamepadTestViewModel GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// A new connection starts the test over: every sector is hidden again.
        /// </summary>
        public void InitData()
        {
            foreach (Sector sector in Sectors)
            {
                sector.Visibility = Visibility.Hidden;
            }
        }
    }
}
