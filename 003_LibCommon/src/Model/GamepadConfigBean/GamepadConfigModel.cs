/*
 * Pairs a configuration with an id, an index and a name. Nothing is initialized, so Config stays
 * null and the numbers stay zero until assigned, and no setter raises change notification.
 */
namespace LibCommon.Model.GamepadConfigBean
{
    /// <summary>
    /// Config的model
    /// </summary>
    public class GamepadConfigModel
    {
        private int id;

        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private int index;
        /// <summary>
        /// ui数组的下标
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        private string name;
        /// <summary>
        /// 名字
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private AllConfigBean config;
        /// <summary>
        /// 配置
        /// </summary>
        public AllConfigBean Config
        {
            get { return config; }
            set { config = value; }
        }
    }
}
