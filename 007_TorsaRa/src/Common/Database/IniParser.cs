/*
 * Reads key=value lines from a text file into a dictionary, either from the whole file or from one
 * [section].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorsaRa.Common.Database
{
    /// <summary>
    /// 读取配置文件
    /// </summary>
    public static class IniParser
    {
        /// <summary>
        /// 读取文件中所有key=value
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Dictionary<string, string> Parse(string filePath)
        {
            var settings = new Dictionary<string, string>();
            foreach (var line in File.ReadLines(filePath))
            {
                // The line is split on every '=', and the value is only the text between the first
                // and second one, so "a=b=c" stores a→b. Keys and values are not trimmed, and a
                // repeated key keeps its last value.
                if (line.Contains("="))
                {
                    var parts = line.Split('=');
                    settings[parts[0]] = parts[1];
                }
            }
            return settings;
        }

        /// <summary>
        /// 读取指定节中所有key=value
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="FlagKey"></param>
        /// <returns></returns>
        public static Dictionary<string, string> Parse2(string filePath,string FlagKey= "GamePadCFGIDToLocalCFGID")
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            bool isInMappingSection = false;

            foreach (var line in File.ReadLines(filePath))
            {
                // Each header switches collection on or off: only lines after a header named
                // FlagKey are read, up to the next header, and lines before any header are
                // skipped.
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    isInMappingSection = line.Trim(new char[] { '[', ']' }) == FlagKey;
                    continue;
                }

                if (isInMappingSection && line.Contains("="))
                {
                    var parts = line.Split('=');
                    settings[parts[0]] = parts[1];
                }
            }
            return settings;
        }
    }
}
