/*
 * Drives a trigger test screen with two TriggerF3Model instances, one for the left trigger and one
 * for the right. Step buttons change one numbered field by one. Slider and mode commands send the
 * whole model as JSON to GamePadTriggerService.ApplyConfig. Both sides use the same trigger
 * accessory id; of the defaults set here, only TriggerType differs, 0 for the left and 1 for the
 * right. Each left command acts only on leftTriggerF3 and each right command only on
 * rightTriggerF3. The bind commands change the model without sending it, so the new bind state
 * goes out with the next send from that side.
 */
using System;
using Newtonsoft.Json;
using LibCommon.Model;
using TorsaRa.Common.Services.Protocol;
using LibCommon;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using TorsaRa.Views.GamePad.SwitchConfig;
using TorsaRa.Common.Services;

namespace TorsaRa.ViewModels.GamePad.SwitchConfig
{
    class TriggerTestF3ViewModel : BindableBase
    {
        private TriggerF3Model triggerF3;
        /// <summary>
        /// Replacing the left model also raises change notices for the five left-side commands;
        /// each command reads leftTriggerF3 when it runs, not when it was created.
        /// </summary>
        public TriggerF3Model leftTriggerF3
        {
            get => triggerF3;
            set
            {
                // TriggerF3Model does not override Equals, so this compares references and
                // assigning the same instance again does nothing.
                if (Equals(triggerF3, value))
                    return;
                triggerF3 = value;
                RaisePropertyChanged(nameof(SubCommand));
                RaisePropertyChanged(nameof(AddCommand));
                RaisePropertyChanged(nameof(SliderDragCompletedCommand));
                RaisePropertyChanged(nameof(BindCommand));
                RaisePropertyChanged(nameof(TriggerModeCommand));
                RaisePropertyChanged(nameof(leftTriggerF3));
            }
        }
        private TriggerF3Model _rightTriggerF3;
        /// <summary>
        /// Right-side counterpart of leftTriggerF3; it raises notices for the five right-side
        /// commands.
        /// </summary>
        public TriggerF3Model rightTriggerF3
        {
            get => _rightTriggerF3;
            set
            {
                if (Equals(_rightTriggerF3, value))
                    return;
                _rightTriggerF3 = value;
                RaisePropertyChanged(nameof(SubRightCommand));
                RaisePropertyChanged(nameof(AddRightCommand));
                RaisePropertyChanged(nameof(RightSliderDragCompletedCommand));
                RaisePropertyChanged(nameof(RightBindCommand));
                RaisePropertyChanged(nameof(RightTriggerModeCommand));
                RaisePropertyChanged(nameof(rightTriggerF3));
            }
        }
        /// <summary>
        /// Stops the native gamepad data listener first, then gives both sides the same defaults
        /// except TriggerType.
        /// </summary>
        private TriggerTestF3ViewModel()
        {
            UnSubscribe();
            leftTriggerF3 = new TriggerF3Model();
            leftTriggerF3.TriggerMode = 0;
            leftTriggerF3.TriggerType = 0;
            leftTriggerF3.IsBind = 1;
            // IsBind starts at 1, so IsBindButton is derived as true here.
            leftTriggerF3.IsBindButton = leftTriggerF3.IsBind == 1;
            leftTriggerF3.MinValue = 0;
            leftTriggerF3.MaxValue = 255;
            leftTriggerF3.VibFilter = 10;
            leftTriggerF3.VibMinTime = 12;
            leftTriggerF3.StartPos = 20;
            leftTriggerF3.VibStrength = 100;
            // TriggerMode was set to 0 on its own above; only the mode commands later derive
            // TriggerMode from SelectedOption.
            leftTriggerF3.SelectedOption = ModeOption.Line;


            rightTriggerF3 = new TriggerF3Model();
            rightTriggerF3.TriggerMode = 0;
            rightTriggerF3.TriggerType = 1;
            rightTriggerF3.IsBind = 1;
            rightTriggerF3.IsBindButton = rightTriggerF3.IsBind == 1;
            rightTriggerF3.MinValue = 0;
            rightTriggerF3.MaxValue = 255;
            rightTriggerF3.VibFilter = 10;
            rightTriggerF3.VibMinTime = 12;
            rightTriggerF3.StartPos = 20;
            rightTriggerF3.VibStrength = 100;
            rightTriggerF3.SelectedOption = ModeOption.Line;
        }
        private int mask;
        public int MaskValue
        {
            get
            {
                return mask;
            }
            set
            {
                if (mask == value)
                    return;
                mask = value;
                RaisePropertyChanged(nameof(MaskValue));
            }
        }
        public void UnSubscribe()
        {

            GamepadNativeDataService.StopListen();
        }

        private DelegateCommand<string> _SubCommand;
        /// <summary>
        /// Created on first read and cached in the backing field, so later reads return the same
        /// command; the other commands follow the same pattern.
        /// </summary>
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// Maps the parameter to a field and lowers it by one: "1" VibFilter, "2" VibMinTime, "3"
        /// StartPos, "4" MaxValue, "5" MinValue, "6" VibStrength. Any other value, null included,
        /// changes nothing, but the model is still sent. No range check runs, so "5" with MinValue
        /// at 0 gives -1, and that value is sent.
        /// </summary>
        void ExecuteSubCommand(string param)
        {
            if (param == "1")
            {
                leftTriggerF3.VibFilter--;
            }
            else if (param == "2")
            {
                leftTriggerF3.VibMinTime--;
            }
            else if (param == "3")
            {
                leftTriggerF3.StartPos--;
            }
            else if (param == "4")
            {
                leftTriggerF3.MaxValue--;
            }
            else if (param == "5")
            {
                leftTriggerF3.MinValue--;
            }
            else if (param == "6")
            {
                leftTriggerF3.VibStrength--;
            }
            // Runs after every branch; it serializes all public properties of the model,
            // IsBindButton and SelectedOption included, and sends them under the trigger accessory
            // id.
            string oString = JsonConvert.SerializeObject(leftTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }

        private DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Uses the same parameter map as ExecuteSubCommand but adds one; for example, "4" with
        /// MaxValue at its default 255 gives 256, which is sent as is.
        /// </summary>
        void ExecuteAddCommand(string param)
        {
            if (param == "1")
            {
                leftTriggerF3.VibFilter++;
            }
            else if (param == "2")
            {
                leftTriggerF3.VibMinTime++;
            }
            else if (param == "3")
            {
                leftTriggerF3.StartPos++;
            }
            else if (param == "4")
            {
                leftTriggerF3.MaxValue++;
            }
            else if (param == "5")
            {
                leftTriggerF3.MinValue++;
            }
            else if (param == "6")
            {
                leftTriggerF3.VibStrength++;
            }
            string oString = JsonConvert.SerializeObject(leftTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }

        private DelegateCommand<string> _SubRightCommand;
        public DelegateCommand<string> SubRightCommand => _SubRightCommand ?? (_SubRightCommand = new DelegateCommand<string>(ExecuteSubRightCommand));

        /// <summary>
        /// Right-side copy of ExecuteSubCommand; it sends rightTriggerF3 under the same accessory
        /// id, and by default TriggerType 1 is the only field that differs from the left payload.
        /// </summary>
        void ExecuteSubRightCommand(string param)
        {
            if (param == "1")
            {
                rightTriggerF3.VibFilter--;
            }
            else if (param == "2")
            {
                rightTriggerF3.VibMinTime--;
            }
            else if (param == "3")
            {
                rightTriggerF3.StartPos--;
            }
            else if (param == "4")
            {
                rightTriggerF3.MaxValue--;
            }
            else if (param == "5")
            {
                rightTriggerF3.MinValue--;
            }
            else if (param == "6")
            {
                rightTriggerF3.VibStrength--;
            }
            string oString = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }

        private DelegateCommand<string> _AddRightCommand;
        public DelegateCommand<string> AddRightCommand => _AddRightCommand ?? (_AddRightCommand = new DelegateCommand<string>(ExecuteAddRightCommand));

        /// <summary>
        /// Right-side copy of ExecuteAddCommand with the same parameter map.
        /// </summary>
        void ExecuteAddRightCommand(string param)
        {
            if (param == "1")
            {
                rightTriggerF3.VibFilter++;
            }
            else if (param == "2")
            {
                rightTriggerF3.VibMinTime++;
            }
            else if (param == "3")
            {
                rightTriggerF3.StartPos++;
            }
            else if (param == "4")
            {
                rightTriggerF3.MaxValue++;
            }
            else if (param == "5")
            {
                rightTriggerF3.MinValue++;
            }
            else if (param == "6")
            {
                rightTriggerF3.VibStrength++;
            }
            string oString = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }
        private DelegateCommand _SliderDragCompletedCommand;
        public DelegateCommand SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Sends the left model as it stands, with no field change; ExecuteTriggerModeCommand also
        /// calls it to push a new mode.
        /// </summary>
        void ExecuteSliderDragCompletedCommand()
        {
            string oString = JsonConvert.SerializeObject(leftTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }

        private DelegateCommand _RightSliderDragCompletedCommand;
        public DelegateCommand RightSliderDragCompletedCommand => _RightSliderDragCompletedCommand ?? (_RightSliderDragCompletedCommand = new DelegateCommand(ExecuteRightSliderDragCompletedCommand));

        /// <summary>
        /// Sends the right model unchanged; ExecuteRightTriggerModeCommand also calls it.
        /// </summary>
        void ExecuteRightSliderDragCompletedCommand()
        {
            string oString = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, oString);
        }

        private DelegateCommand<object> _BindCommand;
        public DelegateCommand<object> BindCommand => _BindCommand ?? (_BindCommand = new DelegateCommand<object>(ExecuteBindCommand));

        /// <summary>
        /// Unboxes the parameter as bool, so a null or non-bool parameter throws before the model
        /// changes. It then sets IsBind to 1 or 0 to match. Nothing is sent here, so the new bind
        /// state reaches ApplyConfig only with the next left-side send.
        /// </summary>
        void ExecuteBindCommand(object isTrue)
        {
            leftTriggerF3.IsBindButton = (bool)isTrue;
            leftTriggerF3.IsBind = leftTriggerF3.IsBindButton ? 1 : 0;
        }

        private DelegateCommand<object> _RightBindCommand;
        public DelegateCommand<object> RightBindCommand => _RightBindCommand ?? (_RightBindCommand = new DelegateCommand<object>(ExecuteRightBindCommand));

        /// <summary>
        /// Right-side copy of ExecuteBindCommand, acting on rightTriggerF3; it does not send
        /// either.
        /// </summary>
        void ExecuteRightBindCommand(object isTrue)
        {
            rightTriggerF3.IsBindButton = (bool)isTrue;
            rightTriggerF3.IsBind = rightTriggerF3.IsBindButton ? 1 : 0;
        }
        private DelegateCommand<object> _TriggerModeCommand;
        public DelegateCommand<object> TriggerModeCommand => _TriggerModeCommand ?? (_TriggerModeCommand = new DelegateCommand<object>(ExecuteTriggerModeCommand));

        /// <summary>
        /// Parses the parameter's string form as a ModeOption name or number; a numeric string is
        /// accepted even if no member has that value. An unknown name throws ArgumentException and
        /// a null parameter throws, both before the model changes. The enum's integer then goes
        /// into TriggerMode and the left model is sent.
        /// </summary>
        void ExecuteTriggerModeCommand(object param)
        {
            leftTriggerF3.SelectedOption = (ModeOption)Enum.Parse(typeof(ModeOption), param.ToString());
            leftTriggerF3.TriggerMode = (int)leftTriggerF3.SelectedOption;
            ExecuteSliderDragCompletedCommand();
        }

        private DelegateCommand<object> _RightTriggerModeCommand;
        public DelegateCommand<object> RightTriggerModeCommand => _RightTriggerModeCommand ?? (_RightTriggerModeCommand = new DelegateCommand<object>(ExecuteRightTriggerModeCommand));

        /// <summary>
        /// Right-side copy of ExecuteTriggerModeCommand; it parses the same way, then sends
        /// rightTriggerF3.
        /// </summary>
        void ExecuteRightTriggerModeCommand(object param)
        {
            rightTriggerF3.SelectedOption = (ModeOption)Enum.Parse(typeof(ModeOption), param.ToString());
            rightTriggerF3.TriggerMode = (int)rightTriggerF3.SelectedOption;
            ExecuteRightSliderDragCompletedCommand();
        }
    }
}
