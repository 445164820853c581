/*
 * Represents one selectable colour entry for a list view: a colour string and a selected flag,
 * each raising PropertyChanged when it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.CompilerServices;

namespace TorsaRa.Common.Model.UI
{
    public class ColorListModel : INotifyPropertyChanged
    {
        private string _color;
        private bool _isSelected;

        public string Color
        {
            get { return _color; }
            set
            {
                // != on strings compares their content, so reassigning an equal string raises
                // nothing.
                if (_color != value)
                {
                    _color = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// [CallerMemberName] fills in the calling property's name, so the setters pass nothing and
        /// the event carries "Color" or "IsSelected".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
