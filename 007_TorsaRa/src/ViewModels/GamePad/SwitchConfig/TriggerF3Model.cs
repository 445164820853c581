/*
 * Holds one trigger's settings as bindable properties for a Prism view. Each setter stores the new
 * value and raises a change notice under the property's own name, but only when the value differs.
 * None of the setters checks a range or updates another property. IsBind and IsBindButton are kept
 * in step by the view model, as are TriggerMode and SelectedOption. The view model serializes
 * every public property here to JSON when it sends a trigger config.
 */
using Prism.Mvvm;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    public class TriggerF3Model : BindableBase
    {
        private int triggerMode;
        private int triggerType;
        /// <summary>
        /// Integer form of the bind flag; the view model writes 1 or 0 here, next to the bool
        /// isBindButton, and nothing in this class links the two.
        /// </summary>
        private int isBind;
        private int maxValue;
        private int minValue;
        private int vibFilter;
        private int vibMinTime;
        private int startPos;
        private int vibStrength;
        private bool isBindButton;

        /// <summary>
        /// Bool mirror of IsBind for a toggle; setting it never changes IsBind, and setting IsBind
        /// never changes this.
        /// </summary>
        public bool IsBindButton
        {
            get
            {
                return isBindButton;
            }
            set
            {
                // An equal value returns early, so no PropertyChanged event fires; every setter
                // below uses the same guard.
                if (isBindButton == value)
                {
                    return;
                }
                isBindButton = value;
                RaisePropertyChanged("IsBindButton");
            }
        }

        public int VibStrength
        {
            get
            {
                return vibStrength;
            }
            set
            {
                if (vibStrength == value)
                {
                    return;
                }
                vibStrength = value;
                RaisePropertyChanged("VibStrength");
            }
        }

        public int StartPos
        {
            get
            {
                return startPos;
            }
            set
            {
                if (startPos == value)
                {
                    return;
                }
                startPos = value;
                RaisePropertyChanged("StartPos");
            }
        }

        public int VibMinTime
        {
            get
            {
                return vibMinTime;
            }
            set
            {
                if (vibMinTime == value)
                {
                    return;
                }
                vibMinTime = value;
                RaisePropertyChanged("VibMinTime");
            }
        }

        public int VibFilter
        {
            get
            {
                return vibFilter;
            }
            set
            {
                if (vibFilter == value)
                {
                    return;
                }
                vibFilter = value;
                RaisePropertyChanged("VibFilter");
            }
        }

        /// <summary>
        /// Accepts any int; the view model starts it at 0 and steps it by one with no check against
        /// MaxValue.
        /// </summary>
        public int MinValue
        {
            get
            {
                return minValue;
            }
            set
            {
                if (minValue == value)
                {
                    return;
                }
                minValue = value;
                RaisePropertyChanged("MinValue");
            }
        }

        /// <summary>
        /// Accepts any int; the view model starts it at 255 and steps it by one without clamping,
        /// so 256 can be stored.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return maxValue;
            }
            set
            {
                if (maxValue == value)
                {
                    return;
                }
                maxValue = value;
                RaisePropertyChanged("MaxValue");
            }
        }

        public int IsBind
        {
            get
            {
                return isBind;
            }
            set
            {
                if (isBind == value)
                {
                    return;
                }
                isBind = value;
                RaisePropertyChanged("IsBind");
            }
        }

        public int TriggerType
        {
            get
            {
                return triggerType;
            }
            set
            {
                if (triggerType == value)
                {
                    return;
                }
                triggerType = value;
                RaisePropertyChanged("TriggerType");
            }
        }

        /// <summary>
        /// 左扳机&右扳机模式
        /// </summary>
        public int TriggerMode
        {
            get
            {
                return triggerMode;
            }
            set
            {
                if (triggerMode == value)
                {
                    return;
                }
                triggerMode = value;
                RaisePropertyChanged("TriggerMode");
            }
        }

        private ModeOption _selectedOption;
        /// <summary>
        /// Enum form of the mode; the view model's mode commands copy its integer value into
        /// TriggerMode, so the two match only after one of those commands runs.
        /// </summary>
        public ModeOption SelectedOption
        {
            get
            {
                return _selectedOption;
            }
            set
            {
                // Enums compare by value, so choosing the current option again raises no change
                // notice.
                if (_selectedOption == value)
                {
                    return;
                }
                _selectedOption = value;
                RaisePropertyChanged("SelectedOption");
            }
        }
    }
}
