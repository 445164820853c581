using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Prism.Mvvm;
using Prism.Regions;
using TorsaRa.Common.Event;
using TorsaRa.Common.Model.GamepadTest;
using TorsaRa.Common.Services.Protocol;

namespace TorsaRa.ViewModels.GamePad
{
    /// <summary>
    /// The pad test page: one sector per stick direction, shown while the stick points there.
    /// GetInstance is null until the page has been made.
    /// </summary>
    public class GamepadTestViewModel : BindableBase, INavigationAware
    {
        private static GamepadTestViewModel instance;

        /// <summary>Eight 45° sectors per stick, left stick first; sector 0 points right, counting anticlockwise.</summary>
        private const int SectorsPerStick = 8;

        public ObservableCollection<Sector> Sectors { get; } = new ObservableCollection<Sector>();

        public GamepadTestViewModel()
        {
            instance = this;
            // Each stick is a circle of radius 60, the left one centred at (70, 70), the right one at (220, 70).
            foreach (double centreX in new[] { 70.0, 220.0 })
            {
                for (int i = 0; i < SectorsPerStick; i++)
                {
                    double from = (i - 0.5) * 2 * Math.PI / SectorsPerStick, to = (i + 0.5) * 2 * Math.PI / SectorsPerStick;
                    var centre = new Point(centreX, 70);
                    var figure = new PathFigure { StartPoint = centre, IsClosed = true };
                    figure.Segments.Add(new LineSegment(new Point(centreX + 60 * Math.Cos(from), 70 - 60 * Math.Sin(from)), true));
                    figure.Segments.Add(new ArcSegment(new Point(centreX + 60 * Math.Cos(to), 70 - 60 * Math.Sin(to)), new Size(60, 60), 0, false, SweepDirection.Counterclockwise, true));
                    var geometry = new PathGeometry();
                    geometry.Figures.Add(figure);
                    Sectors.Add(new Sector { Geometry = geometry, Fill = Brushes.SteelBlue });
                }
            }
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

        /// <summary>
        /// Raw pad bytes 0..3 are the left and right sticks' X and Y (0..255, centre 128, Y down).
        /// The sector a stick points to is shown, its others hidden; a stick within 40 of the
        /// centre points nowhere.
        /// </summary>
        public void OnReceiveData(byte[] data)
        {
            if (data == null || data.Length < 4)
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                for (int stick = 0; stick < 2; stick++)
                {
                    int x = data[stick * 2] - 128, y = 128 - data[stick * 2 + 1];
                    int sector = x * x + y * y < 40 * 40 ? -1
                        : (int)Math.Round(Math.Atan2(y, x) / (2 * Math.PI / SectorsPerStick) + SectorsPerStick) % SectorsPerStick;
                    for (int i = 0; i < SectorsPerStick; i++)
                    {
                        Sectors[stick * SectorsPerStick + i].Visibility = i == sector ? Visibility.Visible : Visibility.Hidden;
                    }
                }
            }));
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            InitData();
            GamepadNativeDataService.StartListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Subscribe(OnReceiveData);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            GamepadNativeDataService.StopListen();
            EventAggregatorRepository.GetInstance().eventAggregator.GetEvent<GamePadDataEvent>().Unsubscribe(OnReceiveData);
        }
    }
}
