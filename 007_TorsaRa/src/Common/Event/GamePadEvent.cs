/*
 * Declares the Prism pub/sub event types for gamepad state, device data, configuration and apply
 * results. Each class is empty because the type itself is the key: code gets the shared event with
 * GetEvent<T>() on an IEventAggregator, then calls Publish or Subscribe with the generic payload
 * type. Events deriving from the non-generic PubSubEvent carry no payload, only the signal. All
 * are internal to this assembly except BLEDeviceStatusChangeEvent.
 */
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using Prism.Events;

namespace TorsaRa.Common.Event
{
    internal class GamePadInfoUpdateEvent : PubSubEvent<Dictionary<int, FDGDeviceInfo>>
    {

    }

    internal class GamePadIdUpdateEvent : PubSubEvent<FDGDeviceInfo>
    {

    }

    internal class GamePadConnectEvent : PubSubEvent
    {

    }

    internal class GamePadConfigEvent : PubSubEvent<GamepadConfigModel>
    {

    }

    internal class GamePadConfigRandomEvent : PubSubEvent<GamepadRandomConfigReport>
    {

    }


    internal class GamePadUnConnectEvent : PubSubEvent
    {

    }

    internal class GamePadUnConDetailEvent : PubSubEvent<string>
    {

    }

    internal class GamePadDataEvent : PubSubEvent<byte[]>
    {

    }
    internal class GamePadMappingDataEvent : PubSubEvent<byte[]>
    {

    }

    internal class FDGSocketServerError : PubSubEvent
    {

    }



    internal class FDGApplyResult : PubSubEvent<string>
    {

    }



    internal class FDGApplyPicResult : PubSubEvent<string>
    {

    }

    internal class FDGDataMessageEvent : PubSubEvent<FDGComProtocolData>
    {

    }

    internal class GamepadUUIDEvent : PubSubEvent<GamepadUUIDReport>
    {

    }

    internal class GamePadSleepTimeEvent : PubSubEvent<FDGDeviceInfo>
    {

    }

    internal class GamePadConfigMapEvent : PubSubEvent<GamepadSetReport>
    {

    }

    internal class OpenAppEvent : PubSubEvent
    {

    }

    internal class GamepadCountEvent : PubSubEvent<GamePadCountReport>
    {

    }

    public class BLEDeviceStatusChangeEvent : PubSubEvent<bool>
    {

    }
}
