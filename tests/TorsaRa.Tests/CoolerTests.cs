/*
 * Tests of the cooler's BLE services against the native WCHBLEDLL library, driven through its test
 * exports: queue replies, collect the frames written, go silent and push notifications. A frame is
 * 0x5A 0xA5, a command byte, a length byte equal to payload + 2, the payload, then a checksum byte
 * over command, length and payload. The factory `sc` and its output `oc` are static, so device
 * type, mode, firmware version and configuration carry over from test to test; several tests set
 * these first or restore them at the end. Services are run by name, and settings go in through an
 * InputCollection passed to Config.
 */
using System.Runtime.InteropServices;
using BLEServiceController;
using BLEServiceController.Options;
using BLEServiceController.Service.BLE;
using Middleware.Base;
using Middleware.Base.Struct;
using Middleware.Base.Struct.FanSpeed;
using Middleware.Base.Struct.RGB;
using Xunit;

namespace TorsaRa.Tests
{
    // One process-wide BLE client, static timers and one native stand-in: these tests run alone.
    [CollectionDefinition("Cooler", DisableParallelization = true)]
    public class CoolerCollection { }

    /// <summary>The test-side controls of stubs/WCHBLEDLL.</summary>
    static class Cooler
    {
        /// <summary>
        /// Every import below binds to this library path.
        /// </summary>
        const string Lib = "lib/x64/WCHBLEDLL";
        [DllImport(Lib)] static extern int StubTakeWrites(byte[] buffer, int capacity);
        [DllImport(Lib)] static extern void StubQueueReply(byte[] frame, int length);
        /// <summary>
        /// Public because the constructor and SilentDeviceTimesOut turn silence off and on.
        /// </summary>
        [DllImport(Lib)] public static extern void StubSetSilent(int on);
        [DllImport(Lib)] static extern void StubNotify(byte[] frame, int length);

        public static byte[] Frame(byte cmd, params byte[] payload)
        {
            // Example: Frame(0x09, 7) gives 5A A5 09 03 07 13. The length is 1 + 2 = 3, and the
            // checksum is 0x09 + 0x03 + 0x07 = 0x13, cut to one byte by the cast.
            var f = new byte[] { 0x5A, 0xA5, cmd, (byte)(payload.Length + 2) }.Concat(payload).ToList();
            f.Add((byte)f.Skip(2).Sum(b => b));
            return f.ToArray();
        }

        /// <summary>
        /// A frame is its payload plus 5 bytes: two prefix bytes, the command, the length and the
        /// checksum.
        /// </summary>
        public static void Reply(byte cmd, params byte[] payload) => StubQueueReply(Frame(cmd, payload), payload.Length + 5);
        /// <summary>
        /// An empty reply. MissedReplyIsRetried shows that the service then writes its command a
        /// second time.
        /// </summary>
        public static void NoReply() => StubQueueReply(new byte[0], 0);
        /// <summary>
        /// Pushes a notification with command 0xEF, which the client decodes into `oc`, as
        /// PulseIsDecoded shows.
        /// </summary>
        public static void Pulse(params byte[] payload) => StubNotify(Frame(0xEF, payload), payload.Length + 5);

        /// <summary>The frames written since the last call, checked for prefix, length and sum.</summary>
        public static List<(byte cmd, byte[] payload)> Written()
        {
            // 64 KiB holds all the frames collected since the last drain.
            var buf = new byte[65536];
            var n = StubTakeWrites(buf, buf.Length);
            var frames = new List<(byte, byte[])>();
            // Each frame is 3 bytes longer than its length byte: two prefix bytes plus the
            // length-counted bytes plus the checksum, less the length byte itself, which is
            // counted. For 5A A5 09 03 07 13 that is 3 + 3 = 6.
            for (var i = 0; i < n; i += buf[i + 3] + 3)
            {
                Assert.Equal(new byte[] { 0x5A, 0xA5 }, buf[i..(i + 2)]);
                // The body spans the command, the length byte and the payload, which is `length`
                // bytes. The checksum byte comes right after it.
                var body = buf[(i + 2)..(i + 3 + buf[i + 3] - 1)];
                Assert.Equal((byte)body.Sum(b => b), buf[i + 2 + buf[i + 3]]);
                // The payload starts after the command and length bytes.
                frames.Add((body[0], body[2..]));
            }
            return frames;
        }
    }

    [Collection("Cooler")]
    public class CoolerTests
    {
        /// <summary>
        /// Shared by every test; the factory writes into this same object, which Run hands over by
        /// ref.
        /// </summary>
        static OutputCollection oc = new();
        static readonly ServiceFactory sc = new(oc);

        public CoolerTests()
        {
            // Runs before each test: it turns silence off in case a test left it on, opens the
            // link, and drains leftover frames so that each test sees only its own writes.
            Cooler.StubSetSilent(0);
            Assert.True(sc.Open());
            Cooler.Written();
        }

        static bool Run(string service) => sc[service].Run(ref oc);

        static void Configure(Action<InputCollection> set)
        {
            var input = new InputCollection();
            set(input);
            // Config must accept every input that a test builds.
            Assert.True(sc.Config(ref input));
        }

        [Fact]
        public void DeviceInfoIsReadFromReplies()
        {
            Cooler.Reply(0x01, 1, 0, 5, 2);
            Assert.True(Run("GetFirmwareVersionService"));
            Cooler.Reply(0x04, 1, 2, 3, 4, 5, 6);
            Assert.True(Run("GetMacAddressService"));
            Cooler.Reply(0x09, 7);
            Assert.True(Run("GetIpIdService"));

            // The firmware bytes are kept as replied, but the MAC is stored in reverse: 1..6
            // becomes 6..1.
            Assert.Equal(new byte[] { 1, 0, 5, 2 }, oc.FirmwareVersion);
            Assert.Equal(new byte[] { 6, 5, 4, 3, 2, 1 }, oc.MacAddress);
            Assert.Equal(7, oc.IpId);
            // One request frame per service, in the order run.
            Assert.Equal(new byte[] { 0x01, 0x04, 0x09 }, Cooler.Written().Select(f => f.cmd));
        }

        [Fact]
        public void IpIdTwoMarksTheIpEdition()
        {
            // Starts from BS1 so that the change to BS2ProIP can only come from the IP-ID reply of
            // 2.
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS1;
            Cooler.Reply(0x09, 2);
            Assert.True(Run("GetIpIdService"));
            Assert.Equal(TestBLEDeviceType.BS2ProIP, oc.ConnectBLEDeviceType);
            Assert.Equal("BS2ProIP", oc.ConnectBLEDeviceType.ToString());
        }

        [Fact]
        public void SettingsAreSentAsOneByteCommands()
        {
            // Expected payloads: auto start true gives 01, gear LED off gives 00, DELAY gives 02,
            // and IpId 258 (0x0102) gives only its low byte 02. The reset has an empty payload.
            Configure(i =>
            {
                i.IsAutoStart = true;
                i.GearPositionLedSwitch = false;
                i.SmartStartStopMode = SmartStartStopMode.DELAY;
                i.IpId = 258;
            });
            foreach (var s in new[] { "SetAutoStartService", "SetGearPositionLEDService", "SetSmartStartStopService", "SetIpIdService", "ResetDeviceService" })
                Assert.True(Run(s));

            var frames = Cooler.Written();
            Assert.Equal(new byte[] { 0x0C, 0x48, 0x0D, 0x0A, 0x06 }, frames.Select(f => f.cmd));
            Assert.Equal(new[] { "01", "00", "02", "02", "" }, frames.Select(f => Convert.ToHexString(f.payload)));
        }

        [Fact]
        public void RefusedSettingIsTriedTenTimes()
        {
            // Auto start off goes out with payload 2, as the count below checks.
            Configure(i => i.IsAutoStart = false);
            // Ten refusing replies, payload 0: the service gives up after exactly ten writes and
            // Run returns false.
            for (var i = 0; i < 10; i++)
                Cooler.Reply(0x0C, 0);
            Assert.False(Run("SetAutoStartService"));
            Assert.Equal(10, Cooler.Written().Count(f => f.cmd == 0x0C && f.payload[0] == 2));
        }

        [Fact]
        public void MissedReplyIsRetried()
        {
            Cooler.NoReply();
            Assert.True(Run("SetAutoStartService"));
            // The first write got the empty reply, and the retry got the default answer: two
            // frames in all.
            Assert.Equal(2, Cooler.Written().Count);
        }

        [Fact]
        public void SilentDeviceTimesOut()
        {
            // Zeroed first, so the assertion shows that a timeout leaves the field as it was.
            // Silence is turned off again by the next test's constructor.
            oc.FirmwareVersion = new byte[4];
            Cooler.StubSetSilent(1);
            Assert.False(Run("GetFirmwareVersionService"));
            Assert.Equal(new byte[4], oc.FirmwareVersion);
        }

        [Fact]
        public void ManualGearIsSent()
        {
            Configure(i =>
            {
                i.SettingMode = FanSpeedDeviceMode.MODE2;
                i.TargetSpeed = 2400;
            });
            // The manual gear is recorded in `oc.DeviceMode` as well as being sent.
            Assert.True(Run("SetFanSpeedMenualModeService"));
            Assert.Equal(FanSpeedDeviceMode.MODE2, oc.DeviceMode);
            Assert.True(Run("FanSpeedModeSettingService"));

            var frames = Cooler.Written();
            Assert.Equal((0x08, "02"), (frames[0].cmd, Convert.ToHexString(frames[0].payload)));
            // 0x26 carries a leading 01 and then 2400 = 0x0960, little-endian as 60 09.
            Assert.Equal((0x26, "016009"), (frames[1].cmd, Convert.ToHexString(frames[1].payload)));
        }

        [Fact]
        public void NoGearSendsNothing()
        {
            // With SHUTDOWN the service still succeeds but sends no frame.
            Configure(i => i.SettingMode = FanSpeedDeviceMode.SHUTDOWN);
            Assert.True(Run("SetFanSpeedMenualModeService"));
            Assert.Empty(Cooler.Written());
        }

        [Fact]
        public void SmartFanFollowsTheCurveOfTheChargeMode()
        {
            var config = IntelligentThermalConfig.Instance;
            var mode = config.GetSelectedMode("BS2");
            // Separate cpu curves for 5v and 9v give the two charge modes speeds that can be told
            // apart.
            config.UpdateTempSpeedCurve("BS2", mode, "5v", "cpu", new List<(double, ushort)> { (0, 1555), (60, 2222) });
            config.UpdateTempSpeedCurve("BS2", mode, "9v", "cpu", new List<(double, ushort)> { (0, 1666), (60, 2333) });
            // The gpu curve for 5v reads back the first point just set for cpu.
            Assert.Equal((0d, (ushort)1555), config.GetTempSpeedPoints("BS2", mode, "5v", "gpu")[0]);
            Configure(i => i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.INTELLIGENT);
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS2;
            oc.DeviceMode = FanSpeedDeviceMode.SMART;
            oc.FanSpeedConsultResult = new();

            Assert.True(Run("TemperatureService"));
            oc.FastChargeMode = FastChargeMode.NONE;
            Assert.True(Run("UpdateFanSpeedService"));
            oc.FastChargeMode = FastChargeMode.QC;
            Assert.True(Run("UpdateFanSpeedService"));

            var frames = Cooler.Written();
            // Each update sends 0x23 and then a 0x21 speed. With no fast charge the speed is the
            // 5v curve's first point, 1555; with QC it is the 9v one, 1666.
            Assert.Equal(new byte[] { 0x23, 0x21, 0x23, 0x21 }, frames.Select(f => f.cmd));
            Assert.Equal(1555, BitConverter.ToUInt16(frames[1].payload));
            Assert.Equal(1666, BitConverter.ToUInt16(frames[3].payload));
            Assert.Equal(FanSpeedDeviceMode.SMART, oc.DeviceMode);
        }

        [Fact]
        public void SmartFanStopsWhenTheDeviceLeavesSmartMode()
        {
            Configure(i => i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.INTELLIGENT);
            oc.DeviceMode = FanSpeedDeviceMode.SMART;
            // Puts the service in the smart state before the device leaves smart mode; the frames
            // of this run are drained.
            Run("UpdateFanSpeedService");
            oc.DeviceMode = FanSpeedDeviceMode.MODE1;
            Cooler.Written();
            Assert.True(Run("UpdateFanSpeedService"));
            Assert.True(Run("UpdateFanSpeedService"));
            // Each update after the device leaves smart mode sends 0x24, once per run.
            Assert.Equal(new byte[] { 0x24, 0x24 }, Cooler.Written().Select(f => f.cmd));
        }

        [Fact]
        public void ManualFanFollowsTheManualCurve()
        {
            // Switching to intelligent and then to manual makes sure a real mode change happens
            // before the manual curve is set.
            Configure(i => i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.INTELLIGENT);
            Configure(i =>
            {
                i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.Manually;
                // Level 1 at each 10° step from 0 to 100, which the assertion below expects as
                // 2850 rpm.
                for (var t = 0; t <= 100; t += 10) i.FanSpeedConfig.ManualFanSpeedSpecifyCurve[t] = 1;
            });
            oc.DeviceMode = FanSpeedDeviceMode.SMART;
            oc.FanSpeedConsultResult = new();
            Assert.True(Run("TemperatureService"));
            Cooler.Written();
            Assert.True(Run("UpdateFanSpeedService"));
            Assert.Equal(2850, BitConverter.ToUInt16(Cooler.Written().Last(f => f.cmd == 0x21).payload));
            // Restores intelligent mode, as the shared configuration outlives this test.
            Configure(i => i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.INTELLIGENT);
        }

        /// <summary>
        /// Configures a red and lime breathing effect at speed 10 on a BS1, and returns the block
        /// that the service is expected to send, obtained by casting the config to a byte array.
        /// </summary>
        static byte[] Lighting()
        {
            var cfg = new RGBConfig();
            cfg.SetColor(new List<System.Drawing.Color> { System.Drawing.Color.Red, System.Drawing.Color.Lime }, RGBMode.BREATHE);
            cfg.SetSpeed(10);
            Configure(i => { i.RGBConfig = cfg; i.RGBMode = RGBMode.BREATHE; i.BS2SmartRGBMode = BS2RGBMode.BREATHE; });
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS1;
            return (byte[])cfg;
        }

        [Fact]
        public void LightingGoesInFifteenByteChunksToOldFirmware()
        {
            var block = Lighting();
            oc.FirmwareVersion = new byte[] { 0, 0, 4, 9 };
            Assert.True(Run("UpdateRGBConfigService"));

            var frames = Cooler.Written();
            Assert.Equal(0x41, frames[0].cmd);
            Assert.Equal(0x43, frames[^1].cmd);
            var chunks = frames.Skip(1).SkipLast(1).ToList();
            Assert.All(chunks, f => Assert.Equal(0x42, f.cmd));
            Assert.Equal(21, chunks.Count);
            // The chunk payloads joined together must equal the block byte for byte.
            Assert.Equal(block, chunks.SelectMany(f => f.payload));
        }

        [Fact]
        public void LightingGoesInOrderedChunksToNewFirmware()
        {
            var block = Lighting();
            oc.FirmwareVersion = new byte[] { 0, 0, 5, 0 };
            Assert.True(Run("UpdateRGBConfigService"));

            var chunks = Cooler.Written().Where(f => f.cmd == 0x47).ToList();
            // The first payload byte is the chunk index, 0 to 30.
            Assert.Equal(Enumerable.Range(0, 31).Select(i => (byte)i), chunks.Select(f => f.payload[0]));
            Assert.All(chunks, f => Assert.Equal(11, f.payload.Length));
            // Each chunk holds 10 data bytes after its index. Only the first block-length bytes
            // are compared, so padding in the last chunk is allowed.
            Assert.Equal(block, chunks.SelectMany(f => f.payload.Skip(1)).Take(block.Length));
        }

        [Fact]
        public void LightingGoesInOrderedChunksToABS2()
        {
            Lighting();
            // On a BS2 the ordered chunks are used even with the older firmware version.
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS2;
            oc.FirmwareVersion = new byte[] { 0, 0, 4, 9 };
            Assert.True(Run("UpdateRGBConfigService"));
            Assert.Equal(31, Cooler.Written().Count(f => f.cmd == 0x47));
        }

        [Fact]
        public void LightingForTemperatureSendsNoBlock()
        {
            // With the temperature-driven mode, the update succeeds and writes nothing.
            Configure(i => i.RGBMode = RGBMode.INTELLIGENT);
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS1;
            Assert.True(Run("UpdateRGBConfigService"));
            Assert.Empty(Cooler.Written());
        }

        [Fact]
        public void LightIsSwitchedAndCheckedAfterwards()
        {
            // Switching on writes 0x46 with 1, followed by one 0x45 check.
            Assert.True(Run("RGBSetOnService"));
            Cooler.Reply(0x46, 1);
            // Ten 0x45 replies with payload 0 follow the switch off, and Run still returns true.
            for (var i = 0; i < 10; i++)
                Cooler.Reply(0x45, 0);
            Assert.True(Run("RGBSetOffService"));

            var frames = Cooler.Written();
            Assert.Equal((0x46, 1), (frames[0].cmd, frames[0].payload[0]));
            Assert.Equal(0x45, frames[1].cmd);
            Assert.Equal((0x46, 0), (frames[2].cmd, frames[2].payload[0]));
            // Counts the 0x45 frames after switching off: the total less the single check after
            // switching on.
            Assert.Equal(10, frames.Count(f => f.cmd == 0x45) - 1);
        }

        [Fact]
        public void TemperatureLightingIsSentOnlyWhenItsLevelChanges()
        {
            oc.ConnectBLEDeviceType = TestBLEDeviceType.BS1;
            Configure(i => i.RGBMode = RGBMode.BREATHE);
            // One run in BREATHE mode sets a baseline, so that the switch to INTELLIGENT below
            // counts as a change of level.
            Run("UpdateRGBIntelligentModeService");
            Configure(i => i.RGBMode = RGBMode.INTELLIGENT);
            Cooler.Written();
            Assert.True(Run("UpdateRGBIntelligentModeService"));
            Assert.True(Run("UpdateRGBIntelligentModeService"));

            Assert.Equal(RGBIntelligentMode.MODE1, oc.RGBIntelligentMode);
            var frames = Cooler.Written();
            // Only the first run sends its level, 0x44 with 1. The second run finds the same level
            // and sends nothing.
            Assert.Equal((0x44, 1), (frames.Single().cmd, frames.Single().payload[0]));
        }

        [Fact]
        public void PulseIsDecoded()
        {
            // Both flags are cleared so that the pulse has to set them, including the rising edge.
            oc.IsDeviceOpen = false;
            oc.IsDeviceOpenRiseEdge = false;
            // byte 4: open, power PD; 5: auto start, delay; 6: gear LED on; rpm 1000 -> 2000; mode 3
            Cooler.Pulse(0b110, 0b101, 0b01, 0xE8, 0x03, 0xD0, 0x07, 1, 0b100);

            Assert.True(oc.IsDeviceOpen && oc.IsDeviceOpenRiseEdge && oc.IsAutoStart && oc.GearPositionLedSwitch);
            Assert.False(oc.IsSmartModeLed);
            Assert.Equal(FastChargeMode.PD, oc.FastChargeMode);
            Assert.Equal(SmartStartStopMode.DELAY, oc.SmartStartStopMode);
            Assert.Equal((1000, 2000), (oc.FanSpeedConsultResult.CurrentSpeed, oc.FanSpeedConsultResult.TargetSpeed));
            Assert.Equal(FanSpeedDeviceMode.MODE3, oc.DeviceMode);

            // Here the byte before the mode byte is 0, and the mode stays MODE3. In the first
            // pulse that byte was 1, and 0b100 (2 in bits 1 to 3) set MODE3.
            Cooler.Pulse(1, 0, 0b10, 0, 0, 0, 0, 0, 0b100);
            Assert.False(oc.IsDeviceOpen);
            Assert.True(oc.IsSmartModeLed);
            Assert.Equal(FanSpeedDeviceMode.MODE3, oc.DeviceMode); // no mode in this pulse
        }

        [Fact]
        public void SmartModePulseKeepsTheSmartFanRunning()
        {
            // Intelligent fan mode with a fresh consult result, so that only the pulses decide the
            // device mode.
            Configure(i => i.FanSpeedConfig.FanSpeedMode = FanSpeedMode.INTELLIGENT);
            oc.FanSpeedConsultResult = new();
            // mode 4 (smart) in bits 1-3 of the mode byte
            Cooler.Pulse(1, 0, 0, 0, 0, 0, 0, 1, 4 << 1);
            Assert.Equal(FanSpeedDeviceMode.SMART, oc.DeviceMode);
            // Each update follows a pulse that confirms smart mode.
            Assert.True(Run("UpdateFanSpeedService"));
            Cooler.Pulse(1, 0, 0, 0, 0, 0, 0, 1, 4 << 1);
            Assert.True(Run("UpdateFanSpeedService"));

            // neither start-smart (23) again nor end-smart (24)
            Assert.DoesNotContain(Cooler.Written(), f => f.cmd is 0x23 or 0x24);
            Cooler.Pulse(1, 0, 0, 0, 0, 0, 0, 1, 0); // back to gear 1 for the other tests
        }

        [Fact]
        public void LinkIsCheckedAndNamesTheCooler()
        {
            // An all-zero pulse marks the link as alive before the checks.
            Cooler.Pulse(0, 0, 0, 0, 0, 0, 0, 0, 0);
            Assert.True(Run("CheckBLEConnect"));
            Assert.True(Run("CheckBlueToothOpen"));
            Assert.True(Run("GetRssiService"));
            Assert.True(oc.IsDeviceConnected && oc.IsBlueToothOpen);
            // The RSSI is the value that the native library reports.
            Assert.Equal(-50, oc.Rssi);
            Assert.Equal(TestBLEDeviceType.BS1, oc.ConnectBLEDeviceType);
        }

        /// <summary>Held like the shell's factory: a collected factory closes the shared client.</summary>
        static ServiceFactory shellFactory;

        [Fact]
        public void SecondFactoryKeepsTheFirstOnesLink()
        {
            // A second factory opened while the first is in use must not take the shared link from
            // `sc`.
            shellFactory = new ServiceFactory(new OutputCollection());
            Assert.True(shellFactory.Open());
            oc.IsDeviceOpen = false;
            // A pulse with the open bits set must still reach the first factory's output.
            Cooler.Pulse(0b110, 0, 0, 0, 0, 0, 0, 0, 0);
            Assert.True(oc.IsDeviceOpen);
            Assert.True(Run("CheckBLEConnect"));
        }

        [Fact]
        public void TooManyErrorsDropTheLinkUntilReopened()
        {
            // ErrorTolerance is static. The value 50 makes BLEErrorReopenService drop the link,
            // and it is reset to 0.
            BLEServiceBase.ErrorTolerance = 50;
            Run("BLEErrorReopenService");
            Assert.False(Run("CheckBLEConnect"));
            Assert.Equal(0, BLEServiceBase.ErrorTolerance);
            // With the link dropped, services fail until Open is called again.
            Assert.False(Run("GetFirmwareVersionService"));

            Assert.True(sc.Open());
            Assert.True(Run("CheckBLEConnect"));
        }

        [Fact]
        public void NoPulseForTwoAndAHalfSecondsDropsTheLink()
        {
            // A first run brings the link up before the timing starts.
            Assert.True(Run("SetAutoStartService"));
            // A second of slack on each side of the 2.5 s limit.
            Thread.Sleep(1500);
            Cooler.Pulse(0, 0, 0, 0, 0, 0, 0, 0, 0);
            Thread.Sleep(1500);
            // 1.5 s after the last pulse the link is still up.
            Assert.True(Run("CheckBLEConnect"));
            Thread.Sleep(2000);
            // 3.5 s after the last pulse, past the 2.5 s limit, the link is down.
            Assert.False(Run("CheckBLEConnect"));
        }

        [Fact]
        public void CurveEditsAreSavedAndEmptyCurvesFallBack()
        {
            var config = IntelligentThermalConfig.Instance;
            config.UpdateSelectedMode("BS1", 2);
            Assert.Equal(2, config.GetSelectedMode("BS1"));
            // A device name with no saved selection gives mode 0.
            Assert.Equal(0, config.GetSelectedMode("nothing"));
            config.UpdateTempSpeedCurve("BS1", 2, "20v", "cpu", new List<(double, ushort)> { (30, 1400), (90, 2600) });
            // The curve edit is written straight to intelligent_thermalv4.json under config/bs.
            var saved = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config", "bs", "intelligent_thermalv4.json"));
            Assert.Contains("2600", saved);
            config.UpdateTempSpeedCurve("BS1", 2, "20v", "gpu", new Newtonsoft.Json.Linq.JArray());
            // An empty curve falls back to a default whose last point is 4000 rpm.
            Assert.Equal(4000, config.GetTempSpeedPoints("BS1", 2, "20v", "gpu")[^1].rpm);
            // Puts back the mode selection that other tests read.
            config.UpdateSelectedMode("BS1", 0);
        }
    }
}
