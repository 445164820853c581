/*
 * Requests the driver state by posting GET_DRIVER_STATE with a fixed text string as its payload.
 */
using LibCommon.Model;

namespace TorsaRa.Common.Services.Protocol
{
    class DriverInfoService : BaseProtocolService
    {
        /// <summary>
        /// 获取驱动状态
        /// </summary>
        public static void GetDriverInfo()
        {
            PostMessage(FDGComPtoAction.GET_DRIVER_STATE, "获取驱动状态");
        }
    }
}
