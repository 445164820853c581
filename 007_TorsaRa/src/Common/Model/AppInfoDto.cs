namespace TorsaRa.Common.Model
{
    /// <summary>
    /// 软件信息Model
    /// </summary>
    public class AppInfoDto
    {
        /// <summary>
        /// 软件版本
        /// </summary>
        private string appVersion;

        /// <summary>
        /// Holds the app version string, with no validation and no change notification.
        /// </summary>
        public string AppVersion { get => appVersion; set => appVersion = value; }
    }
}
