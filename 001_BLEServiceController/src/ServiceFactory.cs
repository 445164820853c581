/*
 * Builds and wires the service graph for one output collection. The constructor first registers
 * the temperature service, the BLE and HID controllers and the fan and RGB logic services. It then
 * adds services whose constructors fetch those through Service<T>() lookups, so each dependency
 * must be added before anything that asks for it. BLE command services are created by reflection
 * from a protocol instance in protos plus both controllers. Pulse services are created from the
 * BLE controller, the shared Output and the HID controller. The update services come last,
 * followed by InitConnectWay.
 */
using BLE_SPP.util;
using BLEServiceController.Protocol;
using BLEServiceController.Service;
using BLEServiceController.Service.BLE;
using BLEServiceController.Service.BLE.Debug;
using BLEServiceController.Service.BLE.FanSpeed;
using BLEServiceController.Service.BLE.RGB;
using BLEServiceController.Service.BLE.System;
using BLEServiceController.Service.Temperature;
using LibTemperatureSensor;
using Middleware.Base;
using System;
namespace BLEServiceController
{

    public class ServiceFactory : Service.Base.ServiceCollection
    {

        /// <summary>
        /// Shared output state; AddPulse passes it to each pulse service's constructor.
        /// </summary>
        public OutputCollection Output { get; set; }
        /// <summary>
        /// Protocol instances, looked up by protocol type when BLE services are built.
        /// </summary>
        protected ProtoCollection protos = new();

        protected TemperatureCollector tempCollector = new();

        public ServiceFactory(OutputCollection output) : base()
        {
            Output = output;
            AddService(new TemperatureService(tempCollector));
            AddService(new BLEController());
            AddService(new HIDController());
            // At this point the constructor argument is the same object just stored in Output.
            AddService(new IntelligentFanSpeedService(output));
            AddService(new ManualFanSpeedService());
            AddService(new RGBIntelligentModeService());

            // From here on, each Service<T>() lookup must name a service registered on an earlier
            // line.
            AddService(new CheckBLEConnect(Service<BLEController>(), Service<HIDController>()));
            AddService(new GetRssiService(Service<BLEController>(), Service<HIDController>()));
            AddService(new BLEErrorReopenService(Service<BLEController>(), Service<HIDController>()));
            AddService(new CheckBlueToothOpen(Service<BLEController>()));
            AddPulse<IsDeviceOpenPulse>();
            AddPulse<FanSpeedConsultDeviceModePulse>();
            AddPulse<FanSpeedConsultPulse>();
            AddPulse<GetFastChargeModePulse>();
            AddPulse<TimeoutService>();
            AddBleService<ResetDeviceService, ResetDeviceProto>();
            AddBleService<GetFirmwareVersionService, GetFirmwareVersionProto>();
            AddBleService<StartFactoryModeService, StartFactoryModeProto>();
            AddBleService<GetMacAddressService, GetMacAddressProto>();
            AddBleService<GetUUIDService, GetUUIDProto>();
            AddBleService<GetFastChargeModeService, GetFastChargeModeProto>();
            AddBleService<OpenDeviceService, OpenDeviceProto>();
            AddBleService<FanSpeedSettingService, FanSpeedSettingProto>();
            AddBleService<FanSpeedModeSettingService, FanSpeedModeSettingProto>();
            AddBleService<GetIpIdService, GetIpIdProto>();
            AddBleService<SetIpIdService, SetIpIdProto>();
            AddBleService<SetAutoStartService, SetAutoStartProto>();
            AddBleService<SetSmartStartStopService, SetSmartStartStopProto>();
            AddBleService<SetRGBLedService, SetRGBLedProto>();
            AddBleService<SetGearPositionLEDService, SetGearPositionLEDProto>();
            AddBleService<FanSpeedStartSmartService, FanSpeedStartSmartProto>();
            AddBleService<FanSpeedEndSmartService, FanSpeedEndSmartProto>();
            AddBleService<RGBPrepareService, RGBPrepareProto>();
            AddBleService<RGBFinishService, RGBFinishProto>();
            AddBleService<RGBSetIntelligentModeService, RGBSetIntelligentModeProto>();
            AddBleService<SetFanSpeedMenualModeService, SetFanSpeedMenualModeProto>();
            AddBleService<RGBConsultIsOnService, RGBConsultIsOnProto>();
            // RGBSetOnService and RGBSetOffService are both built from the RGBSetOnProto instance.
            AddService(new RGBSetOnService(protos[typeof(RGBSetOnProto)], Service<BLEController>(), Service<HIDController>(), Service<RGBConsultIsOnService>()));
            AddService(new RGBSetOffService(protos[typeof(RGBSetOnProto)], Service<BLEController>(), Service<HIDController>(), Service<RGBConsultIsOnService>()));

            AddBleService<RGBTransportService, RGBTransportProto>();
            AddBleService<RGBTransportOrderService, RGBTransportOrderProto>();
            // SetOverclockingRGBService is built with the RGBSetIntelligentModeProto protocol
            // instance.
            AddBleService<SetOverclockingRGBService, RGBSetIntelligentModeProto>();
            AddBleService<StopPulseService, StopPulseProto>();
            // FanSpeedModeService and FanSpeedPrepareService are added before
            // UpdateFanSpeedService, which looks both of them up.
            AddService(new FanSpeedModeService(
                Service<IntelligentFanSpeedService>(),
                Service<ManualFanSpeedService>(),
                Service<GetFastChargeModeService>()
                ));
            AddService(new FanSpeedPrepareService(Service<FanSpeedStartSmartService>(), Service<FanSpeedConsultDeviceModePulse>()));
            AddService(new UpdateFanSpeedService(
                Service<TemperatureService>(),
                Service<FanSpeedSettingService>(),
                Service<FanSpeedModeService>(),
                Service<FanSpeedPrepareService>(),
                Service<FanSpeedEndSmartService>()
                ));
            AddService(new UpdateRGBIntelligentModeService(
                Service<RGBSetIntelligentModeService>(),
                Service<RGBIntelligentModeService>(),
                Service<TemperatureService>()
                ));
            AddService(new UpdateRGBConfigService(
                Service<RGBPrepareService>(),
                Service<RGBTransportService>(),
                Service<RGBTransportOrderService>(),
                Service<RGBFinishService>()));

            // Runs only after every service has been registered.
            InitConnectWay();
        }
        protected override void BeforeClose() { }
        /// <summary>
        /// Creates T by reflection through a (protocol, BLEController, HIDController) constructor;
        /// a type without that constructor fails at runtime with MissingMethodException instead of
        /// at compile time.
        /// </summary>
        protected T AddBleService<T, V>()
            where T : Service.BLE.BLEServiceBase
            where V : Protocol.ProtocolBase
        {
            T v = (T)Activator.CreateInstance(typeof(T), protos[typeof(V)], Service<BLEController>(), Service<HIDController>());
            AddService(v);
            return v;
        }
        /// <summary>
        /// Uses the same reflection pattern with a (BLEController, OutputCollection, HIDController)
        /// constructor; it reads Output, so it must run after the constructor has set Output.
        /// </summary>
        protected T AddPulse<T>()
            where T : Service.BLE.BLEPulseServiceBase
        {
            T v = (T)Activator.CreateInstance(typeof(T), Service<BLEController>(), Output, Service<HIDController>());
            AddService(v);
            return v;
        }
        public void DisableLog()
        {
            Service<BLEController>().SyncUpLogger();
        }
    }
}
