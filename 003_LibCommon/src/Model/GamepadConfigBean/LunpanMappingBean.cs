/*
 * Two integer settings; Type starts at 1 and Rev at 0, and neither setter checks its range or
 * raises notification.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    public class LunpanMappingBean
    {

        private int rev;

        public int Rev
        {
            get { return rev; }
            set { rev = value; }
        }

        private int type = 1;
        /// <summary>
        /// Logitech方向盘镜像修改
        /// 反向 : 0
        /// 正向 : 1
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; }
        }
    }
}
