/*
 * Editable macro model for the macro editor. MacroNewBean holds a list of OneMacroNewBean macros
 * with their offsets. Each macro carries identity, button, trigger and cycle settings, UI state
 * flags and an ObservableCollection of MacroNewActionBean steps. A macro subscribes to the
 * PropertyChanged event of each step in ListStep and recomputes TotalTime when a step's Duration
 * or Interval changes. Steps clamp their timings to at most 8000 ms, with a lower bound of 24 ms
 * for Duration and for positive Interval values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using LibCommon.Common.Constant;

namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// ListOffset and ListMacro start empty; Nums is a separate number and is not updated when
    /// ListMacro changes.
    /// </summary>
    public class MacroNewBean : BaseDto
    {


        #region listOffset

        private List<int> listOffset = new List<int>();
        /// <summary>
        /// 每一个宏的偏移量
        /// 偏移量
        /// </summary>
        public List<int> ListOffset
        {
            get { return listOffset; }
            set { listOffset = value; }
        }
        #endregion

        #region 2018年1月18日之前
        /// <summary>
        /// 个数
        /// </summary>
        public int Nums { get; set; }
        private List<OneMacroNewBean> listMacro = new List<OneMacroNewBean>();
        /// <summary>
        /// 每一个宏，最终生成的文件，还需要对宏进行优化
        /// </summary>
        public List<OneMacroNewBean> ListMacro
        {
            get { return listMacro; }
            set { listMacro = value; }
        }


        #endregion

    }

    /// <summary>
    /// Declares its own PropertyChanged event with new. Setters that test that event for null raise
    /// only it, setters calling OnPropertyChanged use the inherited path, and TotalTime and
    /// TotalActionNum use both.
    /// </summary>
    [global::System.Serializable]
    public class OneMacroNewBean : BaseDto, global::System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 宏编号
        /// 这里是用来区分是否是新增，如果是已经存在的宏，那么得传一个ID到服务器去，错误码返回
        /// 0：表示新增宏

        /// </summary>
        private int macroId;
        public int MacroId
        {
            get { return macroId; }
            set { macroId = value;}
        }

        /// <summary>
        /// 当返回值是错误的时候，写入本地宏文件的Id
        /// </summary>
        private int localMacroId;
        public int LocalMacroId
        {
            get { return localMacroId; }
            set { localMacroId = value; }
        }
        /// <summary>
        /// 游戏的id
        /// </summary>
        private int gpid;
        public int GPID
        {
            get { return gpid; }
            set { gpid = value; }
        }


        private string name;
        /// <summary>
        /// 宏名
        /// </summary>
        public string Name
        {
            get { return name; }
            // Name raises only this class's own event, not OnPropertyChanged.
            set { name = value; if (PropertyChanged != null) { PropertyChanged.Invoke(this, new global::System.ComponentModel.PropertyChangedEventArgs("Name")); } }
        }

        private string fileName;
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }


        private int btn;
        /// <summary>
        /// 按键ID
        /// 格式：
        ///  ABXY/LB/RB/LT/RT/LSB/RSB/上/下/左/右/BACK/START/POWER  13个
        /// </summary>
        public int Btn
        {
            get { return btn; }
            set { btn = value; }
        }


        private int totalTime;
        /// <summary>
        /// 总宏时间
        /// 例如按下宏A之后，所得部分动作到全部动作之间的时间
        /// </summary>
        public int TotalTime
        {
            get { return totalTime; }
            set
            {
                // Set by UpdateTotalTime as well as from outside; a value set from outside is
                // replaced at the next Duration or Interval change of a watched step.
                totalTime = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("TotalTime"));
                }
                OnPropertyChanged("TotalTime");

            }
        }
        private int btnNum;

        public int BtnNum
        {
            get { return btnNum; }
            set { btnNum = value; }
        }



        private int totalActionNum;
        /// <summary>
        /// 总动作个数
        /// </summary>
        public int TotalActionNum
        {
            get { return totalActionNum; }
            set
            {
                // Same double notification as TotalTime.
                totalActionNum = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("TotalActionNum"));
                }
                OnPropertyChanged("TotalActionNum");
            }
        }

        private int triggerType;

        public int TriggerType
        {
            get { return triggerType; }
            // TriggerType and CycleInterval notify only through OnPropertyChanged, not through
            // this class's own event.
            set { triggerType = value; OnPropertyChanged("TriggerType"); }
        }

        private int _cycleInterval;
        /// <summary>
        /// 循环间隔时间
        /// </summary>
        public int CycleInterval
        {
            get
            {
                return _cycleInterval;
            }
            set
            {
                _cycleInterval = value;
                OnPropertyChanged("CycleInterval");
            }
        }
        private ObservableCollection<MacroNewActionBean> listStep;
        /// <summary>
        /// 一个宏的哪些动作,时间间隔为毫秒
        /// </summary>
        public ObservableCollection<MacroNewActionBean> ListStep
        {
            get
            {
                return listStep;
            }
            set
            {
                // Reference comparison: reassigning the same collection does nothing, so handlers
                // are never attached twice to its steps.
                if (listStep != value)
                {
                    if (listStep != null)
                    {
                        foreach (var item in listStep)
                        {
                            // Detaching from the old steps stops them from recomputing this
                            // macro's TotalTime after they are replaced; without it, an old step
                            // still in use elsewhere would keep updating this macro.
                            item.PropertyChanged -= Action_PropertyChanged;
                        }
                    }

                    listStep = value;

                    if (listStep != null)
                    {
                        foreach (var item in listStep)
                        {
                            // Only the steps in the collection at assignment get the handler, and
                            // the collection's own change events are not handled. A step added
                            // later therefore does not trigger a recompute, while a removed one
                            // still does until ListStep is reassigned.
                            item.PropertyChanged += Action_PropertyChanged;
                        }
                    }
                    // Assigning a new list does not recompute TotalTime; it changes only when a
                    // watched step's Duration or Interval changes.
                    OnPropertyChanged(nameof(ListStep));
                }
            }
        }
        /// <summary>
        /// Other step properties, including UpDuration, ShowRes and KeyName, do not affect
        /// TotalTime.
        /// </summary>
        private void Action_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MacroNewActionBean.Duration))
            {
                UpdateTotalTime();
            }
            else if (e.PropertyName == nameof(MacroNewActionBean.Interval))
            {
                UpdateTotalTime();
            }
        }
        /// <summary>
        /// Lays the steps out on a timeline in list order: maxTotalTime holds the start of the
        /// current step and interval the end of the previous one. Each step starts its Interval
        /// after the previous end, but never before the previous start. Example: for steps
        /// (Interval 0, Duration 100) then (Interval 50, Duration 200), the first runs from 0 to
        /// 100 and the second from 150 to 350, so TotalTime is 350.
        /// </summary>
        private void UpdateTotalTime()
        {
            // A null or empty step list gives a total of 0.
            if (ListStep == null || !ListStep.Any())
            {
                TotalTime = 0;
                return;
            }

            int maxTotalTime = 0;
            int interval = 0;
            foreach (var item in ListStep)
            {
                // A negative Interval can pull a step's start back toward the previous start but
                // not past it, since maxTotalTime only grows.
                if (maxTotalTime < interval + item.Interval)
                {
                    maxTotalTime = interval + item.Interval;
                }

                interval = maxTotalTime + item.Duration;
            }
            // The result is the end of the last step, which with negative intervals can be earlier
            // than the end of an earlier, longer step.
            TotalTime = interval;
        }

        /// <summary>
        /// Starts true; of the flags below, only IsShowConfigNameBox also starts true.
        /// </summary>
        private bool isShowOperatButton = true;
        /// <summary>
        /// 是否显示宏编辑的按钮
        /// true 表示审核状态
        /// false 表示官方配置
        /// 用于显示和禁用宏列表中的按钮
        /// </summary>
        public bool IsShowOperatButton
        {
            get
            {
                return isShowOperatButton;
            }
            set
            {
                isShowOperatButton = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsShowOperatButton"));
                }
            }
        }

        private bool isShowSaveButton;
        /// <summary>
        /// 列表保存按钮的显示和隐藏
        /// </summary>
        public bool IsShowSaveButton
        {
            get
            {
                return isShowSaveButton;
            }
            set
            {
                isShowSaveButton = value;
                if (PropertyChanged != null)
                {
                    // The name box is set to the inverse of the save button only when a listener
                    // is attached; with no subscriber, IsShowConfigNameBox keeps its old value.
                    IsShowConfigNameBox = !IsShowSaveButton;
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsShowSaveButton"));
                }
            }
        }

        private bool configNameIsReadOnly;
        /// <summary>
        /// 宏名文本框是否可读属性声明
        /// </summary>
        public bool IsReadOnlyConfigName
        {
            get
            {
                return configNameIsReadOnly;
            }
            set
            {
                configNameIsReadOnly = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsReadOnlyConfigName"));
                }
            }
        }

        private bool isShowConfigNameBox = true;
        /// <summary>
        /// 宏名文本框的显示和隐藏
        /// </summary>
        public bool IsShowConfigNameBox
        {
            get
            {
                return isShowConfigNameBox;
            }
            set
            {
                isShowConfigNameBox = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsShowConfigNameBox"));
                }
            }
        }

        private bool isFocusConfigNameTextBox;
        /// <summary>
        /// 宏名文本框获得焦点的属性
        /// </summary>
        public bool IsFocusConfigNameTextBox
        {
            get
            {
                return isFocusConfigNameTextBox;
            }
            set
            {
                isFocusConfigNameTextBox = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsFocusConfigNameTextBox"));
                }
            }
        }


        private bool toggleButtonIsChecked;
        /// <summary>
        /// 宏列表开关状态选中的属性
        /// </summary>
        public bool IsCheckedToggleButton
        {
            get
            {
                return toggleButtonIsChecked;
            }
            set
            {
                toggleButtonIsChecked = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs("IsCheckedToggleButton"));
                }
            }
        }

        /// <summary>
        /// 文本框获得焦点，需要传一个这个action过去
        /// </summary>
        public System.Action FocusAction { get; set; }
        /// <summary>
        /// 这个用来禁用微宏的动作列表里面的触发方式combox和动作的combox的长按选中文本
        /// </summary>
        public System.Action SelectAllAction { get; set; }

        /// <summary>
        /// Because the class lists INotifyPropertyChanged itself, listeners that subscribe through
        /// that interface get this event.
        /// </summary>
        public new event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    }

    /// <summary>
    /// One macro step: display resources and key name, button and state, timing in milliseconds and
    /// an event type. Timing setters clamp their values, and display setters notify through
    /// OnPropertyChanged, while Btn, State, EventType and CycleInterval do not notify.
    /// </summary>
    [global::System.Serializable]
    public class MacroNewActionBean : BaseDto
    {
        /// <summary>
        /// 显示的图片资源
        /// </summary>
        private string showRes;
        public string ShowRes
        {
            get
            {
                return showRes;
            }
            set
            {
                showRes = value;
                OnPropertyChanged("ShowRes");
            }
        }
        /// <summary>
        /// 选中的时候用的图片资源
        /// </summary>
        private string selShowRes;
        public string SelShowRes
        {
            get
            {
                return selShowRes;
            }
            set
            {
                selShowRes = value;
                OnPropertyChanged("SelShowRes");
            }
        }

        /// <summary>
        /// 按键名称，例如A按键显示A，LB显示LB，两个字节的显示两个字
        /// </summary>
        private string keyName;
        public string KeyName
        {
            get
            {
                return keyName;
            }
            set
            {
                keyName = value;
                OnPropertyChanged("KeyName");
            }
        }

        /// <summary>
        /// 是否有加号
        /// </summary>
        private bool isFirst;
        public bool IsFirst
        {
            get
            {
                return isFirst;
            }
            set
            {
                isFirst = value;

                OnPropertyChanged("IsFirst");

                // Keeps IsNotFirst the inverse of IsFirst after every set; setting IsNotFirst
                // directly does not update IsFirst.
                IsNotFirst = !isFirst;
            }
        }

        private bool isNotFirst;
        public bool IsNotFirst
        {
            get
            {
                return isNotFirst;
            }
            set
            {
                isNotFirst = value;

                OnPropertyChanged("IsNotFirst");
            }
        }
 
        /// <summary>
        /// 持续时间
        /// </summary>
        private int duration;
        public int Duration
        {
            get
            {
                return duration;
            }
            set
            {

                // Clamps to 24..8000: 9000 becomes 8000, and 10, 0 or -5 become 24. The clamp
                // assigns Duration again, so the inner call stores the bound and notifies, then
                // this call notifies a second time. The field starts at 0, so a new step reads 0
                // until Duration is first set.
                duration = value;
                if (Duration > 8000)
                {
                    Duration = 8000;
                }
           
                else if (Duration < 24)
                {
                    Duration = 24;
                }
                OnPropertyChanged("Duration");
            }
        }
        /// <summary>
        /// 间隔
        /// </summary>
        private int interval;
        public int Interval
        {
            get
            {
                return interval;
            }
            set
            {
                // Clamps only above 8000 and between 1 and 23: 9000 becomes 8000 and 10 becomes
                // 24, while 0 and negative values are kept as given.
                interval = value;
                if (interval > 8000)
                {
                    interval = 8000;
                }
       
                else if (interval > 0 && interval < 24)
                {
                    interval = 24;
                }
                OnPropertyChanged("Interval");
            }

        }
        /// <summary>
        /// 倒数时间
        /// </summary>
        private int upDuration;
        public int UpDuration
        {
            get
            {
                return upDuration;
            }
            set
            {
                // Only the upper bound applies: 9000 becomes 8000, while small, zero and negative
                // values are kept.
                upDuration = value;
                if (upDuration > 8000)
                {
                    upDuration = 8000;
                }
               
                OnPropertyChanged("UpDuration");
            }
        }



        private int btn;
        /// <summary>
        /// 按键ID
        /// </summary>
        public int Btn
        {
            get { return btn; }
            set { btn = value; }
        }

        private int state;
        /// <summary>
        /// 状态[1:按下  0:抬起]
        /// 处理不同的宏使用，宏使用按下
        /// 鼠标宏左键右键使用抬起
        /// 轮盘滚动 1上       2下
        /// </summary>
        public int State
        {
            get { return state; }
            set { state = value; }
        }


        /// <summary>
        /// Starts at 1; nothing here checks the values assigned.
        /// </summary>
        private int eventType = 1;
        /// <summary>
        /// 用于区分宏事件类型
        /// </summary>
        public int EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        private int _cycleInterval;
        /// <summary>
        /// 用于设置循环间隔
        /// </summary>
        public int CycleInterval
        {
            get
            {
                return _cycleInterval;
            }
            set
            {
                // Unlike the macro's CycleInterval, this setter raises no notification.
                _cycleInterval = value;
            }
        }

    }
}
