/*
 * Declares an empty notice class that has no members or behavior.
 */
using LibCommon.Model;

namespace GameController.ServiceHandler.Service.Protocol
{
    class GamepadScreenInfoNotice
    {
    }
}
