using System.Collections.Generic;

namespace TorsaRa.Common.Constant
{
    /// <summary>Texts for the error codes 1-5 of the picture-to-bin conversion (PicUtils).</summary>
    public static class ScreenError
    {
        public static readonly Dictionary<int, string> Msg = new Dictionary<int, string>
        {
            { 1, "图片文件打开失败!" },
            { 2, "图片格式不支持!" },
            { 3, "图片尺寸不符合!" },
            { 4, "图片转写文件保存失败!" },
            { 5, "图片转写内存不足!" },
        };
    }
}
