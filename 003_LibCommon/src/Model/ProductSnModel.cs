/*
 * Pairs a one-byte product type, from 0 to 255, with the name to show for it. ShowName may be null
 * until assigned, and no check ties the two together.
 */
namespace LibCommon.Model
{
    /// <summary>
    /// 序列号配置模型
    /// </summary>
    public class ProductSnModel
    {
        private byte type;
        /// <summary>
        /// 产品类型
        /// </summary>
        public byte Type
        {
            get { return type; }
            set { type = value; }
        }
        private string showName;
        /// <summary>
        /// 显示名称
        /// </summary>
        public string ShowName
        {
            get { return showName; }
            set { showName = value; }
        }
    }
}
