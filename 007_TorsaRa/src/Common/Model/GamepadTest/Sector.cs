/*
 * Holds the drawing state of one sector shape for a WPF view: its path geometry, its fill brush
 * and its visibility. Each setter raises PropertyChanged only when the new value differs from the
 * stored one.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;


namespace TorsaRa.Common.Model.GamepadTest
{
    public class Sector : INotifyPropertyChanged
    {
        private PathGeometry _geometry;
        private Brush _fill;
        /// <summary>
        /// Hidden rather than Collapsed, so an unshown sector still keeps its layout space.
        /// </summary>
        private Visibility _visibility = Visibility.Hidden;

        public event PropertyChangedEventHandler PropertyChanged;


        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public PathGeometry Geometry
        {
            get => _geometry;
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise calls the
                // instance's Equals, so assigning null over null raises nothing.
                if (Equals(_geometry, value)) return;
                _geometry = value;
                OnPropertyChanged(nameof(Geometry));
            }
        }

        public Brush Fill
        {
            get { return _fill; }
            set
            {
                if (Equals(_fill, value)) return;
                _fill = value;
                OnPropertyChanged("Fill");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }
    }
}
