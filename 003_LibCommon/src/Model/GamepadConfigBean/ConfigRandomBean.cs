/*
 * Holds a random value that the setter keeps below 0x10000 by wrapping anything at or above it to
 * 0.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// 让随机值每次通过configRandomBean统一发给服务器
    /// 这样就不需要每次手动修改值，强制随机
    /// </summary>
    public class ConfigRandomBean
    {
        /// <summary>
        /// Starts at -1 without passing the setter; the setter keeps negative values and 0xFFFF as
        /// given, while 0x10000 becomes 0.
        /// </summary>
        private int random = -1;

        public ConfigRandomBean()
        {
        }

        public ConfigRandomBean(int random)
        {
            Random = random;
        }

        public int Random
        {
            get { return random; }
            set
            {
                random = value;
                if (random >= 0x10000)
                {
                    random = 0;
                }
            }
        }
    }
}
