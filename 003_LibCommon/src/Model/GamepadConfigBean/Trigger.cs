/*
 * Groups one trigger's settings: its type, a value Curve, automatic-mode parameters and motor
 * settings. The constructor creates each nested object so a new Trigger has no null parts. Callers
 * may replace them, including with null, as TriggerMappingBean does with AutoTrigger. Only
 * TriggerMotor's setter calls the inherited OnPropertyChanged.
 */
using System;
using LibCommon.Common.Constant;

namespace LibCommon.Model.GamepadConfigBean
{
    public class Trigger : BaseDto
    {

        private TriggerMotor _TriggerMotor;
        /// <summary>
        /// 扳机的类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 扳机映射的数值的模式
        /// </summary>
        public Curve curve { get; set; }
        /// <summary>
        /// 扳机的自动模式的参数
        /// </summary>
        public Autotrigger AutoTrigger { get; set; }
        /// <summary>
        /// 扳机震动参数
        /// </summary>
        public TriggerMotor TriggerMotor
        {
            get { return _TriggerMotor; }
            set
            {
                _TriggerMotor = value;
                OnPropertyChanged("TriggerMotor");
            }
        }


        /// <summary>
        /// 初始化一个扳机的结构
        /// </summary>
        public Trigger()
        {
            this.curve = new Curve();
            this.AutoTrigger = new Autotrigger();
            this.TriggerMotor = new TriggerMotor();
        }
    }
}
