/*
 * Gives each subclass a lazily created singleton that is saved as JSON in a LannoMex folder under
 * the user's Documents directory, using the file name the subclass returns. ReadConfig replaces
 * the instance with the file's contents and WriteConfig writes the current instance out. Both
 * print any exception and return false instead of throwing.
 */
using System;
using System.Text.Json;
using System.IO;

namespace Middleware.Util
{
    public abstract class WriteableCache<T> : SingletonCache
    where T : SingletonCache
    {
        /// <summary>
        /// Because it is static in a generic class, each closed type T has its own instance.
        /// </summary>
        protected static T? instance;
        public abstract string ConfigFileName();
        public static T GetInstance()
        {
            if(WriteableCache<T>.instance==null)
            {
                instance = (T?)Activator.CreateInstance(typeof(T));
            }
            return instance!;
        }
        static string DirPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)+"/LannoMex";
            }
        }

        /// <summary>
        /// ConfigFileName is an instance method, so reading this path creates a default instance
        /// through GetInstance if none exists yet.
        /// </summary>
        static string ConfigPath
        {
            get
            {
                return Path.Combine(DirPath, GetInstance().ConfigFileName());
            }
        }
        public static bool ReadConfig()
        {
            if(!File.Exists(ConfigPath))
            {
                return false;
            }
            try
            {
                using(StreamReader sw = new StreamReader(ConfigPath))
                {
                    instance = JsonSerializer.Deserialize<T>(sw.ReadToEnd());
                };
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }
        public static bool WriteConfig()
        {
            try
            {
                Directory.CreateDirectory(DirPath);
                if(!File.Exists(ConfigPath))
                {
                    File.Create(ConfigPath).Dispose();
                }

                // StreamWriter truncates the existing file, so each write replaces the whole
                // cache.
                using(StreamWriter sw = new StreamWriter(ConfigPath))
                {
                    T instance = GetInstance();
                    string json =JsonSerializer.Serialize(GetInstance());
                    sw.Write(json);
                };
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
            return true;
        }
    }
}
