/*
 * Holds a trigger's two motor settings, a linear gear and a differential gear, each a
 * TriggerMotorSet. The constructor assigns new sets through the property setters, so
 * OnPropertyChanged runs for both during construction and neither starts null.
 */
using LibCommon.Common.Constant;

namespace LibCommon.Model.GamepadConfigBean
{
    public class TriggerMotor : BaseDto
    {

        private TriggerMotorSet _LineGear;
        private TriggerMotorSet _MicrGear;
        /// <summary>
        /// 线性档位模式
        /// </summary>
        public TriggerMotorSet LineGear
        {
            get { return _LineGear; }
            set
            {
                _LineGear = value;
                OnPropertyChanged("LineGear");
            }
        }
        /// <summary>
        /// 微分档位模式
        /// </summary>
        public TriggerMotorSet MicrGear
        {
            get { return _MicrGear; }
            set
            {
                _MicrGear = value;
                OnPropertyChanged("MicrGear");
            }
        }


        public TriggerMotor()
        {
            this.LineGear = new TriggerMotorSet();
            this.MicrGear = new TriggerMotorSet();
        }
    }
}
