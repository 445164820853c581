/*
 * Forwards an exception to AliyunLogService and, if that upload itself throws, only records the
 * failure message through FLog.d, so callers never receive an exception from reporting.
 */
using TorsaRa.Common.Services;
using LibCommon.Utils;
using System;
using System.Threading.Tasks;

namespace TorsaRa.Common.Utils
{
    public static class ALiErrLogUtils
    {
        /// <summary>
        /// 上报异常信息到服务器
        /// </summary>
        /// <returns></returns>
        public static async Task SendLogToServer(Exception ex)
        {
            try
            {
                await AliyunLogService.WriteLogAsync(ex);
            }
            catch (Exception e1)
            {
                FLog.d($"SendLogToServer Exception:{e1.Message}");
            }
        }
    }
}
