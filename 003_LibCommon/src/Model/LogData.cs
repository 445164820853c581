/*
 * Collects the fields of a user's log or problem report: nickname, a URL string, a serial, a
 * gamepad address, contact details, priority and a description. All members are plain string or
 * int properties with no validation, so null or empty strings and any priority value are kept as
 * given.
 */
namespace LibCommon.Model
{
    /// <summary>
    /// 用户操作系统日志的数据类
    /// </summary>
    public class LogData
    {
        private string nickname;
        /// <summary>
        /// 昵称 message
        /// </summary>
        public string Nickname
        {
            get { return nickname; }
            set { nickname = value; }
        }

        /// <summary>
        /// The property name LogUrl and the backing field log_url differ in form. The class has no
        /// serialization attributes, so a serializer sees only the public name LogUrl.
        /// </summary>
        private string log_url;
        /// <summary>
        /// 订单地址
        /// </summary>
        public string LogUrl
        {
            get { return log_url; }
            set { log_url = value; }
        }

        private string uid;
        /// <summary>
        /// 特殊手柄序列号
        /// </summary>
        public string Uid
        {
            get { return uid; }
            set { uid = value; }
        }

        private string mac;
        /// <summary>
        /// 手柄地址
        /// </summary>
        public string Mac
        {
            get { return mac; }
            set { mac = value; }
        }

        private string contact;
        /// <summary>
        /// 联系方式
        /// </summary>
        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }

        /// <summary>
        /// Priority is an int with no range check, and nothing here says whether higher numbers
        /// mean more urgent.
        /// </summary>
        private int priority;
        /// <summary>
        /// 优先级
        /// </summary>
        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        private string description;
        /// <summary>
        /// 问题描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
