/*
 * Tells the service whether a firmware upgrade applies by posting NOTIFY_UPGRADE with the flag
 * sent as the text "True" or "False".
 */
using LibCommon.Model;
using LibCommon.Utils;

namespace TorsaRa.Common.Services.Protocol
{
    public class FmUpgradeNotice : BaseProtocolService
    {
        /// <summary>
        /// 扳机升级
        /// </summary>
        /// <param name="isFmUpgrade"></param>
        public static void NoticeFMUpgrade(bool isFmUpgrade) {
            PostMessage(FDGComPtoAction.NOTIFY_UPGRADE, isFmUpgrade.ToString());
        }
    }
}
