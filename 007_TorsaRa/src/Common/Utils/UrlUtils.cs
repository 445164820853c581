/*
 * Reads the file name or extension from the last path segment of an absolute URL and tests it for
 * .exe, .zip or .bin.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace TorsaRa.Common.Utils
{
    public class UrlUtils
    {
        public static string GetUriExt(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            var uri = new Uri(url);
            // The query string is not part of Segments, and the segment is URL-decoded first:
            // setup%20v2.zip becomes setup v2.zip, giving .zip; the comparisons below are
            // case-sensitive.
            var name = HttpUtility.UrlDecode(uri.Segments.Last());
            return Path.GetExtension(name);
        }
        public static string GetUriFileName(string url)
        {
            var uri = new Uri(url);
            var name = HttpUtility.UrlDecode(uri.Segments.Last());
            return name;
        }

        public static bool IsExeUrl(string url)
        {
            var ext = GetUriExt(url);
            return ext == ".exe";
        }
        public static bool IsZipUrl(string url)
        {
            var ext = GetUriExt(url);
            return ext == ".zip";
        }
        public static bool IsBinUrl(string url)
        {
            var ext = GetUriExt(url);
            return ext == ".bin";
        }
    }
}
