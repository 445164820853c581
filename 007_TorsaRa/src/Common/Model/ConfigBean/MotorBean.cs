/*
 * Two small default-value beans: the vibration levels for the motor, and the lunpan mapping's type
 * and rev values.
 */
namespace TorsaRa.Common.Model.ConfigBean
{
    /// <summary>
    /// 震动电机
    /// </summary>
    public class MotorBean
    {
        public int RightLevel { get { return rightLevel; } set { rightLevel = value; } }
        public int LeftLevel { get { return leftLevel; } set { leftLevel = value; } }
        public int Level { get => level; set => level = value; }


        private int leftLevel;
        private int rightLevel;
        /// <summary>
        /// All three levels start at 0.
        /// </summary>
        private int level = 0;
    }

    /// <summary>
    /// 轮盘映射
    /// </summary>
    public class LunpanMappingBean
    {
        public int Rev { get { return rev; } set { rev = value; } }
        public int Type { get { return type; } set { type = value; } }

        /// <summary>
        /// A new mapping starts with type 1 and rev 0, which is what BasicBean's device constructor
        /// stores.
        /// </summary>
        private int type = 1;
        private int rev = 0;

        public LunpanMappingBean()
        {
        }
    }
}
