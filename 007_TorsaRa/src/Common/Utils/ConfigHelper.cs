using System.Runtime.InteropServices;
using System.Text;

namespace TorsaRa.Common.Utils
{
    /// <summary>
    /// Reads and writes ini files through the Windows profile API.
    /// </summary>
    public class ConfigHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        /// <summary>
        /// size is the buffer length in characters; a longer value comes back cut to size - 1.
        /// </summary>
        public static string ReadIni(string section, string key, string def, int size, string filePath)
        {
            StringBuilder temp = new StringBuilder(size);
            GetPrivateProfileString(section, key, def, temp, size, filePath);
            return temp.ToString();
        }

        public static long WriteIni(string section, string key, string value, string filePath)
        {
            return WritePrivateProfileString(section, key, value, filePath);
        }
    }
}
