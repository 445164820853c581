/*
 * Describes one key mapping: which key is mapped (by id and by name), the mapped data as a string,
 * the trigger mode, the mapping type, and a native-trigger flag. Each value sits behind a property
 * over a private field.
 */
namespace TorsaRa.Common.Model.ConfigBean
{
    public class KeyMappingBean
    {
        /// <summary>
        /// Fields that are never assigned start as 0, null or false. Of these, only mapType has an
        /// initializer, and that also sets it to 0.
        /// </summary>
        private int keyId;
        private string key;
        private string mapData;
        private int trigMode;
        private bool isTriggerNative;

        public bool IsTriggerNative
        {
            get => isTriggerNative;
           set => isTriggerNative = value;
        }

        /*
         0,单击
         1,持续点击
         2，自动月牙
         3，自动脉冲
         4，自动循环
         */
        public int TrigMode
        {
            get => trigMode;
            set => trigMode = value;
        }

        /// <summary>
        /// MapData is stored as given, with no format check, and stays null until it is set.
        /// </summary>
        public string MapData
        {
            get => mapData;
            set => mapData = value;
        }

        /*
        0,KEY
        1,XBOX
        2,PS4按键
        3,两段式（鼠标左右，键盘第一，手柄第二类似射击的指哪打哪）
        4,RGB（模拟光效）
        5,两段式云存谚(类似射击游戏走和跑，第一段如果是键盘则触摸屏第二段为摇杆)
        6,xbox转pc
        7,ps转Pc
        8,Multi Key
        
        */
        private int mapType = 0;
        public int MapType
        {
            get => mapType;
            set => mapType = value;
        }

        public string Key { 
            get => key; 
            set => key = value; }
        public int KeyId { 
            get => keyId; 
            set => keyId = value; }
    }
}
