namespace TorsaRa.Common.Model.UI
{
    /// <summary>
    /// 扳机震动类
    /// </summary>
    public class BasicMotorDto
    {
        /// <summary>
        /// id
        /// </summary>
        private int id;
        /// <summary>
        /// 名称
        /// </summary>
        private string name;

        /// <summary>
        /// id
        /// </summary>
        public int Id { get => id; set => id = value; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get => name; set => name = value; }
    }
}
