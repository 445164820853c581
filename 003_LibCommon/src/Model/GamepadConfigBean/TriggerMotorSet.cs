/*
 * Stores one motor setting for a trigger: type, start and end positions, filter, frequency limit,
 * scale and duration, all integers that default to 0. Only Filter and Scale call the inherited
 * OnPropertyChanged when set. Every setter stores its value as given with no range checks, so a
 * Min above Max is kept.
 */
using LibCommon.Common.Constant;
using LibCommon.Utils;

namespace LibCommon.Model.GamepadConfigBean
{
    public class TriggerMotorSet : BaseDto
    {
        private int filter;
        private int scale;

        /// <summary>
        /// 震动的类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 震动的开始末位置
        /// </summary>
        public int Min { get; set; }
        /// <summary>
        /// 震动结束的末位置
        /// </summary>
        public int Max { get; set; }
        /// <summary>
        /// 震动的过滤
        /// </summary>
        public int Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                OnPropertyChanged("Filter");
            }
        }
        /// <summary>
        /// 震动频率区间
        /// </summary>
        public int Vibrlimit { get; set; }
        /// <summary>
        /// 震动的比例
        /// </summary>
        public int Scale
        {
            get { return scale; }
            set
            {
                scale = value;
                OnPropertyChanged("Scale");
            }
        }
        /// <summary>
        /// 震动的时长
        /// </summary>
        public int TimeLimit { get; set; }

    }
}
