using System;
using System.IO;

namespace LibCommon.Utils
{
    public static class FileUtils
    {
        /// <summary>The program's folder for temporary files, created on demand, ending in a separator.</summary>
        public static string GetAppTmpDirectory()
        {
            var dir = Path.Combine(Path.GetTempPath(), AppDomain.CurrentDomain.FriendlyName);
            Directory.CreateDirectory(dir);
            return dir + Path.DirectorySeparatorChar;
        }
    }
}
