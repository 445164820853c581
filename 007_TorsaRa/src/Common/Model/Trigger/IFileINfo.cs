/*
 * Pairs a relative file path with an integer time value, both stored as plain read-write
 * properties.
 */
namespace TorsaRa.Common.Model.Trigger
{
    public class IFileInfo
    {
        private string relPath;
        private int time;

        public int Time { get => time; set => time = value; }

        public string RelPath { get => relPath; set => relPath = value; }
    }
}
