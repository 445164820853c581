/*
 * Asks the service side to uninstall the driver by posting UNINSTALL_DRIVER with a fixed
 * descriptive string as the payload.
 */
using LibCommon.Model;

namespace TorsaRa.Common.Services.Protocol
{
    public class DriverHelperService : BaseProtocolService
    {
        /// <summary>
        /// 卸载驱动
        /// </summary>
        public static void UnInstallDriver() 
        {
            PostMessage(FDGComPtoAction.UNINSTALL_DRIVER, "卸载Xbox360驱动");
        }
    }
}
