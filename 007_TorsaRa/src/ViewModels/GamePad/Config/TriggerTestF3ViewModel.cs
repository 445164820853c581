/*
 * Drives a trigger test page for two triggers, each backed by its own TriggerF3Model whose
 * starting values the constructor fills in. The plus and minus commands take a string code that
 * picks one numeric setting and steps it by one. They then serialize the whole model to JSON and
 * pass it to GamePadTriggerService.ApplyConfig under the trigger accessory id. Slider drag
 * completion and mode changes send the same way without stepping a value. Bind toggles only update
 * the model, so their change goes out with the next send. The left and right command sets mirror
 * each other and differ only in which model they touch.
 */
using TorsaRa.Common.Services.Protocol;
using LibCommon.Model;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;

namespace TorsaRa.ViewModels.GamePad.Config
{
    internal class TriggerTestF3ViewModel : BindableBase
    {
        private TriggerF3Model _leftTriggerF3;
        /// <summary>
        /// Replacing the model re-raises notifications for the left commands and for the model
        /// itself. The commands are created lazily on first get and read leftTriggerF3 when they
        /// execute, so they always act on whichever instance is current.
        /// </summary>
        public TriggerF3Model leftTriggerF3
        {
            get { return _leftTriggerF3; }
            set
            {
                if (Equals(_leftTriggerF3, value))
                    return;

                _leftTriggerF3 = value;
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
        /// Right-trigger mirror of leftTriggerF3, tied to the Right-prefixed commands.
        /// </summary>
        public TriggerF3Model rightTriggerF3
        {
            get { return _rightTriggerF3; }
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
        /// Public, so the view locator can make it for the trigger test page.
        /// </summary>
        public TriggerTestF3ViewModel()
        {
            // Stops GamepadNativeDataService from listening before any model is built, on every
            // construction of this view model.
            UnSubscribe();

            #region 左扳机初始化

            // The left and right models start identical except for TriggerType, which is 0 here
            // and 1 on the right. It is the only field that differs between the two payloads at
            // the start, since both are sent under the same accessory id.
            leftTriggerF3 = new TriggerF3Model();
            leftTriggerF3.TriggerMode = 0;
            leftTriggerF3.TriggerType = 0;
            leftTriggerF3.IsBind = 1;
            // IsBindButton is derived from IsBind so that the bool and the serialized int agree
            // from the start; IsBind 1 gives true.
            leftTriggerF3.IsBindButton = leftTriggerF3.IsBind == 1 ? true : false;
            leftTriggerF3.MinValue = 0;
            leftTriggerF3.MaxValue = 255;
            leftTriggerF3.VibFilter = 10;
            leftTriggerF3.VibMinTime = 12;
            leftTriggerF3.StartPos = 20;
            leftTriggerF3.VibStrength = 100;
            // TriggerMode is set to 0 independently of SelectedOption. Only the mode commands
            // later set TriggerMode from the cast of SelectedOption.
            leftTriggerF3.SelectedOption = ModeOption.Line;
            #endregion

            #region 右扳机初始化
            rightTriggerF3 = new TriggerF3Model();
            rightTriggerF3.TriggerMode = 0;
            rightTriggerF3.TriggerType = 1;
            rightTriggerF3.IsBind = 1;
            rightTriggerF3.IsBindButton = rightTriggerF3.IsBind == 1 ? true : false;
            rightTriggerF3.MinValue = 0;
            rightTriggerF3.MaxValue = 255;
            rightTriggerF3.VibFilter = 10;
            rightTriggerF3.VibMinTime = 12;
            rightTriggerF3.StartPos = 20;
            rightTriggerF3.VibStrength = 100;
            rightTriggerF3.SelectedOption = ModeOption.Line;
            #endregion
        }

        private int mask;
        public int MaskValue
        {
            get => mask;
            set
            {
                if (mask == value)
                    return;

                mask = value;
                RaisePropertyChanged(nameof(MaskValue));
            }
        }
        /// <summary>
        /// Stops GamepadNativeDataService from listening; the constructor calls it first.
        /// </summary>
        public void UnSubscribe()
        {
            GamepadNativeDataService.StopListen();
        }

        private DelegateCommand<string> _SubCommand;
        public DelegateCommand<string> SubCommand => _SubCommand ?? (_SubCommand = new DelegateCommand<string>(ExecuteSubCommand));

        /// <summary>
        /// param picks the setting: "1" VibFilter, "2" VibMinTime, "3" StartPos, "4" MaxValue, "5"
        /// MinValue, "6" VibStrength. Any other string, null included, changes nothing, but the
        /// model is still serialized and sent. No bounds are applied here, so MinValue at 0 becomes
        /// -1, and that is the value sent.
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
            // The whole model is serialized, not just the changed field. Each send therefore
            // carries every setting of the left trigger, with both IsBind and IsBindButton
            // included.
            string json = JsonConvert.SerializeObject(leftTriggerF3);


            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand<string> _AddCommand;
        public DelegateCommand<string> AddCommand => _AddCommand ?? (_AddCommand = new DelegateCommand<string>(ExecuteAddCommand));

        /// <summary>
        /// Uses the same codes as ExecuteSubCommand but steps up by one. From the start value of
        /// 255, one press on code "4" makes MaxValue 256, with no clamp here.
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

            string json = JsonConvert.SerializeObject(leftTriggerF3);

            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand<string> _SubRightCommand;
        public DelegateCommand<string> SubRightCommand => _SubRightCommand ?? (_SubRightCommand = new DelegateCommand<string>(ExecuteSubRightCommand));

        /// <summary>
        /// Right-trigger copy of ExecuteSubCommand with the same codes. Its payload carries
        /// TriggerType 1 and goes to the same accessory id as the left.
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

            string json = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand<string> _AddRightCommand;
        public DelegateCommand<string> AddRightCommand => _AddRightCommand ?? (_AddRightCommand = new DelegateCommand<string>(ExecuteAddRightCommand));

        /// <summary>
        /// Right-trigger copy of ExecuteAddCommand with the same codes and the same unbounded step.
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

            string json = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand _SliderDragCompletedCommand;
        public DelegateCommand SliderDragCompletedCommand => _SliderDragCompletedCommand ?? (_SliderDragCompletedCommand = new DelegateCommand(ExecuteSliderDragCompletedCommand));

        /// <summary>
        /// Sends the left model as it stands and changes nothing. ExecuteTriggerModeCommand reuses
        /// it as its send step.
        /// </summary>
        void ExecuteSliderDragCompletedCommand()
        {
            string json = JsonConvert.SerializeObject(leftTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand _RightSliderDragCompletedCommand;
        public DelegateCommand RightSliderDragCompletedCommand => _RightSliderDragCompletedCommand ?? (_RightSliderDragCompletedCommand = new DelegateCommand(ExecuteRightSliderDragCompletedCommand));

        /// <summary>
        /// Right counterpart of ExecuteSliderDragCompletedCommand, also reused by
        /// ExecuteRightTriggerModeCommand.
        /// </summary>
        void ExecuteRightSliderDragCompletedCommand()
        {
            string json = JsonConvert.SerializeObject(rightTriggerF3);
            GamePadTriggerService.ApplyConfig(FDGComPtoActionParams.AccessoriesId_Trigger, json);
        }

        private DelegateCommand<object> _BindCommand;
        public DelegateCommand<object> BindCommand => _BindCommand ?? (_BindCommand = new DelegateCommand<object>(ExecuteBindCommand));

        /// <summary>
        /// isTrue must be a boxed bool, because null or any other type makes the unboxing cast
        /// throw. IsBind is then derived from IsBindButton, with true giving 1 and false giving 0.
        /// Nothing is sent here; the new bind state goes out only with the next plus, minus,
        /// drag-completed or mode send.
        /// </summary>
        void ExecuteBindCommand(object isTrue)
        {
            leftTriggerF3.IsBindButton = (bool)isTrue;
            leftTriggerF3.IsBind = leftTriggerF3.IsBindButton ? 1 : 0;
        }

        private DelegateCommand<object> _RightBindCommand;
        public DelegateCommand<object> RightBindCommand => _RightBindCommand ?? (_RightBindCommand = new DelegateCommand<object>(ExecuteRightBindCommand));

        /// <summary>
        /// Right counterpart of ExecuteBindCommand, with the same boxed-bool requirement and
        /// likewise no send.
        /// </summary>
        void ExecuteRightBindCommand(object isTrue)
        {
            rightTriggerF3.IsBindButton = (bool)isTrue;
            rightTriggerF3.IsBind = rightTriggerF3.IsBindButton ? 1 : 0;
        }

        private DelegateCommand<object> _TriggerModeCommand;
        public DelegateCommand<object> TriggerModeCommand => _TriggerModeCommand ?? (_TriggerModeCommand = new DelegateCommand<object>(ExecuteTriggerModeCommand));

        /// <summary>
        /// param.ToString() must name a ModeOption member, and Enum.Parse also accepts its numeric
        /// form. Any other text throws, and a null param throws before parsing. TriggerMode then
        /// takes the enum's int value, so both fields agree before
        /// ExecuteSliderDragCompletedCommand sends the left model.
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
        /// Right counterpart of ExecuteTriggerModeCommand with the same parsing rules, sending
        /// through ExecuteRightSliderDragCompletedCommand.
        /// </summary>
        void ExecuteRightTriggerModeCommand(object param)
        {
            rightTriggerF3.SelectedOption = (ModeOption)Enum.Parse(typeof(ModeOption), param.ToString());
            rightTriggerF3.TriggerMode = (int)rightTriggerF3.SelectedOption;
            ExecuteRightSliderDragCompletedCommand();
        }
    }
}
