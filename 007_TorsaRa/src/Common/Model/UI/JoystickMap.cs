/*
 * Plain data holder for a joystick mapping's id, name and mapping type, with no change
 * notification, so bindings do not see later edits.
 */
namespace TorsaRa.Common.Model.UI
{
    public class JoystickMap
    {
        /// <summary>
        /// id
        /// </summary>
        private int id;

        /// <summary>
        /// 名字
        /// </summary>
        private string name;

        /// <summary>
        /// 映射类型
        /// </summary>
        private byte mapType;


        #region 属性

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// 名字
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value;
        }

        /// <summary>
        /// 映射类型（0.标准手柄，1.键盘手柄）
        /// </summary>
        public byte MapType
        {
            // Any byte is stored as given; nothing limits it to the documented 0 and 1.
            get { return mapType; }
            set { mapType = value; }
        }


        #endregion
    }
}
