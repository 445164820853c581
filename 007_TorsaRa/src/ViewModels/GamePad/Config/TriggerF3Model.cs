/*
 * Holds one trigger's adjustable settings as bindable properties. Each setter stores the value and
 * raises a change notification only when the value differs. The view model keeps one instance per
 * trigger, edits these properties from its commands, and serializes the whole object with
 * Newtonsoft.Json to send it, so every public property here becomes part of that payload.
 */
using LibCommon.Model;
using Prism.Mvvm;

namespace TorsaRa.ViewModels.GamePad.Config
{
    /// <summary>
    /// IsBind as an int and IsBindButton as a bool sit side by side, but this class does not link
    /// them; the view model keeps them in step whenever it writes either one.
    /// </summary>
    public class TriggerF3Model : BindableBase
    {
        private int triggerMode;
        private int triggerType;
        private int isBind;
        private int maxValue;
        private int minValue;
        private int vibFilter;
        private int vibMinTime;
        private int startPos;
        private int vibStrength;
        private bool isBindButton;
        private ModeOption _selectedOption;
        public bool IsBindButton
        {
            get { return isBindButton; }
            set
            {
                // An equal value returns early, so writing the same value twice raises no
                // PropertyChanged event; every setter below follows this pattern.
                if (isBindButton == value)
                    return;

                isBindButton = value;
                RaisePropertyChanged("IsBindButton");
            }
        }
        public int VibStrength
        {
            get { return vibStrength; }
            set
            {
                if (vibStrength == value)
                    return;

                vibStrength = value;
                RaisePropertyChanged("VibStrength");
            }
        }
        public int StartPos
        {
            get { return startPos; }
            set
            {
                if (startPos == value)
                    return;

                startPos = value;
                RaisePropertyChanged("StartPos");
            }
        }

        public int VibMinTime
        {
            get { return vibMinTime; }
            set
            {
                if (vibMinTime == value)
                    return;

                vibMinTime = value;
                RaisePropertyChanged("VibMinTime");
            }
        }
        public int VibFilter
        {
            get { return vibFilter; }
            set
            {
                if (vibFilter == value)
                    return;

                vibFilter = value;
                RaisePropertyChanged("VibFilter");
            }
        }
        /// <summary>
        /// MinValue and MaxValue have no bounds or ordering check here; the view model starts them
        /// at 0 and 255 and moves them by one per command.
        /// </summary>
        public int MinValue
        {
            get { return minValue; }
            set
            {
                if (minValue == value)
                    return;

                minValue = value;
                RaisePropertyChanged("MinValue");
            }
        }
        public int MaxValue
        {
            get { return maxValue; }
            set
            {
                if (maxValue == value)
                    return;

                maxValue = value;
                RaisePropertyChanged("MaxValue");
            }
        }
        public int IsBind
        {
            get { return isBind; }
            set
            {
                if (isBind == value)
                    return;

                isBind = value;
                RaisePropertyChanged("IsBind");
            }
        }
        public int TriggerType
        {
            get { return triggerType; }
            set
            {
                if (triggerType == value)
                    return;

                triggerType = value;
                RaisePropertyChanged("TriggerType");
            }
        }
        public int TriggerMode
        {
            get { return triggerMode; }
            set
            {
                if (triggerMode == value)
                    return;

                triggerMode = value;
                RaisePropertyChanged("TriggerMode");
            }
        }

        /// <summary>
        /// ModeOption is an enum, since the view model parses names into it and casts it to int.
        /// TriggerMode holds that int form, but this class does not sync the two fields; the view
        /// model sets both.
        /// </summary>
        public ModeOption SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                if (_selectedOption == value)
                    return;

                _selectedOption = value;
                RaisePropertyChanged("SelectedOption");
            }
        }
    }
}
