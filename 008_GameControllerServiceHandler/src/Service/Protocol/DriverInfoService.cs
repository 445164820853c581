using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{
    /// <summary>
    /// Tells the app whether the XInput filter driver can be written to.
    /// </summary>
    public class DriverInfoService : BaseProtocolService
    {
        public static void Notify(bool canWrite)
        {
            PostMessage(FDGComPtoAction.GetDriverInfoCB, canWrite.ToString());
        }
    }
}
