namespace TorsaRa.Common.Model
{
    /// <summary>
    /// 游戏多语言模型类
    /// </summary>
    public class LanguageModel
    {
        /// <summary>
        /// 语言ID
        /// </summary>
        private int id;
        /// <summary>
        /// 语言（返回给service进行匹配的字段）
        /// </summary>
        private string lang;
        /// <summary>
        /// 用于展示在下拉框中的文字（中文应为简体中文）
        /// </summary>
        private string showLang;
        /// <summary>
        /// 游戏名称
        /// </summary>
        private string name;


        /// <summary>
        /// 语言ID
        /// </summary>
        public int Id { get => id; set => id = value; }
        /// <summary>
        /// 语言（返回给service进行匹配的字段）
        /// </summary>
        public string Lang { get => lang; set => lang = value; }
        /// <summary>
        /// 用于展示在下拉框中的文字（中文应为简体中文）
        /// </summary>
        public string ShowLang { get => showLang; set => showLang = value; }
        /// <summary>
        /// 游戏名称
        /// </summary>
        public string Name { get => name; set => name = value; }
    }
}
