/*
 * Describes one display picture or animation set: ids and titles, type and base path, sizes and
 * frequency, and the counts for sending it in groups. Most members are plain properties. The
 * exception is ImagePath, whose setter downloads the image at that URL into images/cache under the
 * app's base directory, skips the download if a file of that name is already there, and sets
 * ImageFullPath to the local file. Because this work runs inside a setter, any assignment to
 * ImagePath, including one made while an object is being filled, blocks on network and disk I/O.
 */
using System;
using System.Security;
using System.Net;
using System.IO;

namespace LibCommon.Model
{
    /// <summary>
    /// 定义显示格式和动图管理数据类
    /// </summary>
    public class ScreenPicModel
    {
        private int id;
        /// <summary>
        /// 设置id
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string type;

        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        private string basePath;

        public string BasePath
        {
            get { return basePath; }
            set { basePath = value; }
        }
        private int gifNum;
        /// <summary>
        /// 每套动态显示的图片个数
        /// </summary>
        public int GifNum
        {
            get { return gifNum; }
            set { gifNum = value; }

        }

        private string imagePath;
        /// <summary>
        /// 显示格式图片路径
        /// </summary>

        public string ImagePath
        {
            get { return imagePath; }
            set
            { 
                imagePath = value;
                // Joins the base directory and the relative path returned by DownloadImage by
                // plain string concatenation. A base of app\ and images/cache/a.png give
                // app\images/cache/a.png. When DownloadImage returns null, the concatenation
                // yields just the base directory.
                ImageFullPath = AppDomain.CurrentDomain.BaseDirectory + DownloadImage(imagePath, "images/cache");
            }
        }

        /// <summary>
        /// Returns the path relative to the base directory, which is downloadPath joined with the
        /// URL's last segment, or null on any exception. Exceptions are written to the console, not
        /// thrown.
        /// </summary>
        public string DownloadImage(string imageUrl, string downloadPath)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // 确保下载路径存在
                    Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, downloadPath));

                    // 获取文件名
                    string fileName = Path.GetFileName(imageUrl);

                    // 拼接本地保存路径
                    string localPath = Path.Combine(downloadPath, fileName);

                    // 检查文件是否已经存在
                    if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localPath)))
                    {
                        // A cached file is reused without checking its size or contents.
                        return localPath;
                    }

                    // 下载文件
                    client.DownloadFile(new Uri(imageUrl), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localPath));

                    return localPath;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to download image: " + ex.Message);
                    return null;
                }
            }
        }

        private string imageFullPath;
        /// <summary>
        /// 显示格式图片路径
        /// </summary>

        public string ImageFullPath
        {
            get { return imageFullPath; }
            set { imageFullPath = value; }
        }

        private int freq;

        public int Freq
        {
            get { return freq; }
            set { freq = value; }
        }

        private int picWidth;

        public int PicWidth
        {
            get { return picWidth; }
            set { picWidth = value; }
        }
        private int picHeight;

        public int PicHeight
        {
            get { return picHeight; }
            set { picHeight = value; }
        }

        private int cate;

        public int Cate
        {
            get { return cate; }
            set { cate = value; }
        }

        private int gifType;

        public int GifType
        {
            get { return gifType; }
            set { gifType = value; }
        }
        private int exchangeAll;

        public int ExchangeAll
        {
            get { return exchangeAll; }
            set { exchangeAll = value; }
        }
        private bool isDefault;

        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }

        private long totalLength;

        public long TotalLength
        {
            get { return totalLength; }
            set { totalLength = value; }
        }
        /// <summary>
        /// Nothing in this class keeps CurrentGroupNum at or below TotalGroupNum.
        /// </summary>
        private int totalGroupNum;

        /// <summary>
        /// 每次下方图片组数
        /// </summary>
        public int TotalGroupNum
        {
            get { return totalGroupNum; }
            set { totalGroupNum = value; }
        }
        private int currentGroupNum;


        /// <summary>
        /// 已经下发了的图片组数
        /// </summary>
        public int CurrentGroupNum
        {
            get { return currentGroupNum; }
            set { currentGroupNum = value; }
        }
        /// <summary>
        /// BinFullPath and BinFullPaths are independent; setting the array does not fill the single
        /// path, and setting the single path does not fill the array.
        /// </summary>
        private string binFullPath;

        public string BinFullPath
        {
            get { return binFullPath; }
            set { binFullPath = value; }
        }
        private string[] binFullPaths;

        public string[] BinFullPaths
        {
            get { return binFullPaths; }
            set { binFullPaths = value; }
        }
    }

}
