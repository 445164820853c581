/*
 * Compile-time flags for protocol checks and limits for RGB messages; as const values they are
 * inlined wherever they are used.
 */
using Middleware.Base;

namespace BLEServiceController.Options
{
    class ProtocolOptions
    {
        public const bool EnableCrc = false;
        public const bool EnableLengthCheck = false;
        public const bool EnableCheckCallBack = true;
        public const bool EnableCheckCmdId = true;
    }

    class RGBOptions
    {
        public const int MaxMsgLength = 15;
        public const int MaxRetryCnt = 10;
    }
}
