/*
 * Holds the two end points of a line segment as bindable coordinates, implementing
 * INotifyPropertyChanged directly rather than through BindableBase.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorsaRa.Common.Model.UI
{
    public class LineViewModel : INotifyPropertyChanged
    {
        private double x1;

        public double X1
        {
            get { return x1; }
            set
            {
                // This is an exact double comparison. NaN never equals NaN, so assigning NaN again
                // raises a notification each time.
                if (x1 == value) return;
                x1 = value;
                OnPropertyChanged();
            }
        }

        private double y1;

        public double Y1
        {
            get { return y1; }
            set
            {
                if (y1 == value) return;
                y1 = value;
                OnPropertyChanged();
            }
        }

        private double x2;

        public double X2
        {
            get { return x2; }
            set
             {
                if (x2 == value) return;
                x2 = value;
                OnPropertyChanged();
            }
        }

        private double y2;

        public double Y2
        {
            get { return y2; }
            set
             {
                if (y2 == value) return;
                y2 = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the X1 setter raises "X1"
        /// without passing a string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
