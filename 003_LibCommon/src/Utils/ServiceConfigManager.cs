/*
 * Stores one temporary configuration string in a file under the application's config\tmp folder
 * and reads it back. Each write replaces the whole file with the message plus CRLF. If opening the
 * primary file throws, the text goes to a second file instead, which ReadTmpConfig never reads.
 * Reading returns the primary file's full text, or an empty string when that file is absent.
 */
using System.IO;

namespace LibCommon.Utils
{
    public class ServiceConfigManager
    {
        public static string TmpPath = System.AppDomain.CurrentDomain.BaseDirectory + "config\\tmp";
        public static string fileSaveName = "\\TmpConfig.obtaro";
        public static string fileSaveName2 = "\\TmpConfig2.obtaro";
        /// <summary>
        /// Shared static writer, replaced on each call and closed before WriteTmpConfig returns.
        /// </summary>
        public static StreamWriter fileHandle = null;

        public static void WriteTmpConfig(string msg)
        {
            string fullFileName = TmpPath + fileSaveName;
            if (!Directory.Exists(TmpPath))
            {
                Directory.CreateDirectory(TmpPath);
            }

            try
            {
                fileHandle = new StreamWriter(fullFileName, false, System.Text.Encoding.Default);
            }
            catch (System.Exception)
            {
                fileHandle = new StreamWriter(TmpPath + fileSaveName2, false, System.Text.Encoding.Default);
            }

            fileHandle.Write(msg);
            fileHandle.Write("\r\n");
            fileHandle.Flush();
            fileHandle.Close();
        }

        public static string ReadTmpConfig()
        {
            string retStr = "";
            string fullFileName = TmpPath + fileSaveName;
            if (File.Exists(fullFileName))
            {
                retStr = File.ReadAllText(fullFileName);
            }
            else
            {
                FLog.d("ServiceConfigManager fullFileName:" + fullFileName);
                FLog.d("临时配置文件不存在");
            }

            return retStr;
        }
    }
}
