using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using GameController.ServiceHandler;
using GameController.ServiceHandler.DataManager;
using GameController.ServiceHandler.Service;
using LibCommon.Command;
using LibCommon.Model;
using LibCommon.Model.Game;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Model.ProtocolModel;
using LibCommon.Services;
using LibCommon.Services.Data;
using LibCommon.Services.Driver;
using LibCommon.Utils;
using Newtonsoft.Json;
using Xunit;

namespace TorsaRa.Tests
{
    /// <summary>
    /// The service as it starts (GamepadMonitorCenter.OnStart), with a SocketClient playing the
    /// app: it reads port.txt and frames its messages as the app's TCPClient does. The first free
    /// port from 7777 is held beforehand, so the service must move on to the next one.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly string GameListPath = AppDomain.CurrentDomain.BaseDirectory + "..\\config\\trigger\\localGameConfigNew.json";
        public readonly int BlockedPort;
        public readonly int Port;
        public readonly ConcurrentQueue<FDGComProtocolData> Events = new ConcurrentQueue<FDGComProtocolData>();
        private readonly UdpClient _blocker;
        private readonly SocketClient _app;

        public ServiceFixture()
        {
            BlockedPort = SocketClientManager.FindAvailablePort(7777, 1000);
            _blocker = new UdpClient(new IPEndPoint(IPAddress.Loopback, BlockedPort));

            File.Delete(GameListPath);
            GamepadMonitorCenter.OnStart();
            Port = int.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "port.txt")));
            _app = new SocketClient("127.0.0.1", Port + 1, Port);
            _ = _app.ReceiveData(msg =>
            {
                if (msg.Key == ((ushort)SocketClient.MOUDLE.MOUDLE_PASSTHROUGH).ToString())
                    Events.Enqueue(JsonConvert.DeserializeObject<FDGComProtocolData>(msg.Body));
            });
            // Let the start-up device scan begin (it makes HID's stream list) and finish; it
            // rebuilds the device table.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (HID.gDeviceStreamList == null && DateTime.UtcNow < until) Thread.Sleep(50);
            Thread.Sleep(100);
            while (HID.IsChecking && DateTime.UtcNow < until) Thread.Sleep(50);
            // The service's sends before the app listened were refused; the first answer after
            // that can be lost, so ask until one arrives.
            for (var i = 0; i < 10 && Events.IsEmpty; i++)
            {
                Send(FDGComPtoAction.GET_GAMEPAD_INFO, "");
                Thread.Sleep(200);
            }
        }

        public void Send(FDGComPtoAction action, object data)
        {
            var msg = new FDGComProtocolData { ActionNew = action, ActionData = data as string ?? JsonConvert.SerializeObject(data) };
            _app.Send(DataTransCommandBuilder.BuildEventMsgCmd(JsonConvert.SerializeObject(msg)));
        }

        public void SendRaw(string body) => _app.Send(DataTransCommandBuilder.BuildEventMsgCmd(body));

        public int Count(FDGComPtoAction action) => Events.Count(e => e.ActionNew == action);

        /// <summary>
        /// The first matching event after the first `after` ones, or null when none comes in time.
        /// </summary>
        public FDGComProtocolData WaitFor(FDGComPtoAction action, Func<FDGComProtocolData, bool> match = null, int ms = 5000, int after = 0)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                var found = Events.Where(e => e.ActionNew == action && (match == null || match(e))).Skip(after).FirstOrDefault();
                if (found != null) return found;
                Thread.Sleep(20);
            }
            return null;
        }

        public void Dispose()
        {
            GamepadMonitorCenter.OnStop();
            _blocker.Dispose();
        }
    }

    [CollectionDefinition("Service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

    [Collection("Service")]
    public class ServiceTests
    {
        private readonly ServiceFixture _service;

        public ServiceTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void Start_TakesNextFreePort_WhenFirstIsInUse()
        {
            Assert.True(_service.Port > _service.BlockedPort);
        }

        [Fact]
        public void Discovery_WithNoPad_AnswersDisconnectedAndNoCooler_AndBadMessagesAreDropped()
        {
            int unConnect = _service.Count(FDGComPtoAction.UnConnect), noCooler = _service.Count(FDGComPtoAction.BLEDeviceUnConnect);
            _service.SendRaw("not json");
            _service.Send(FDGComPtoAction.GET_GAMEPAD_INFO, "");

            Assert.NotNull(_service.WaitFor(FDGComPtoAction.UnConnect, after: unConnect));
            Assert.NotNull(_service.WaitFor(FDGComPtoAction.BLEDeviceUnConnect, after: noCooler));
        }

        [Fact]
        public void ConfigRead_OfANewConfigTheAppMadeForAV31Pad_ReachesTheAppAsItsConfig()
        {
            const byte reportId = 200;
            UsbDataManager.gFdgDeviceDic[reportId] = new FDGDeviceInfo { ConnectMode = "DInput" };
            // An F4 pad (85) gives its info: the manager takes its packet count from it.
            DeviceInfo(reportId, 85);
            // It holds a new config the app made for it, as the service writes it: a v3.1 config
            // (01 03), longer than that packet count; the rest of its config space is blank.
            var made = GamepadConfigUtilsV3.GetDefaultConfig(85);
            made.Name = "Pad1";
            var config = Enumerable.Repeat((byte)0xFF, (LibCommon.Constant.PackLengthNewV31 + 1) * 10).ToArray();
            GamepadConfigUtilsV3.ConvertByteByGPConfig(made).CopyTo(config);

            _service.Send(FDGComPtoAction.READ_GAMEPAD_CONFIG, new GamepadConfigReport { ReportId = reportId, GamepadConfigId = 2 });
            var end = DateTime.UtcNow.AddSeconds(5);
            while (DInputDataManager.CurrentGamepadConfig?.ReportId != reportId && DateTime.UtcNow < end) Thread.Sleep(20);

            // The pad answers over HID: report 04, passthrough F0 FF, packet id, ten config bytes,
            // the read command EB in byte 15.
            for (var id = 0; id <= LibCommon.Constant.PackLengthNewV31; id++)
            {
                var reply = new byte[32];
                reply[0] = 0x04; reply[1] = 0xF0; reply[2] = 0xFF; reply[3] = (byte)id; reply[15] = 0xEB;
                Array.Copy(config, id * 10, reply, 4, 10);
                DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, reply));
            }

            var answer = _service.WaitFor(FDGComPtoAction.UpdateGamepadConfig);
            Assert.NotNull(answer);
            var read = JsonConvert.DeserializeObject<GamepadConfigReport>(answer.ActionData);
            Assert.Equal(2, read.GamepadConfigId);
            Assert.Equal(("3.1", "Pad1"), (read.ConfigBean.Version, read.ConfigBean.Name.TrimEnd('\0')));
            Disconnect(reportId);
        }

        [Fact]
        public void ScreenPicture_ToAK1Pad_IsSentAPacketPerPadRequest_AndReportedToTheApp()
        {
            const byte reportId = 201;
            var pad = Connect(reportId, 24);
            var bin = Path.Combine(AppContext.BaseDirectory, "k1-test-pic.bin");
            File.WriteAllBytes(bin, Enumerable.Range(0, 45).Select(i => (byte)i).ToArray());

            _service.Send(FDGComPtoAction.APPLY_SCREEN_PIC, new ScreenPicReport { ReportId = reportId, ScreenPic = new ScreenPicModel { BinFullPath = bin } });
            var end = DateTime.UtcNow.AddSeconds(5);
            while (ScreenDataK1TransService.ResoucesStream == null && DateTime.UtcNow < end) Thread.Sleep(20);
            // Each 04 F0 report is the pad asking for the next packet.
            for (var i = 0; i < 3; i++)
            {
                var request = new byte[32];
                request[0] = 0x04; request[1] = 0xF0; request[2] = 0xFF;
                DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, request));
            }

            var done = _service.WaitFor(FDGComPtoAction.ApplyScreenResult, e => JsonConvert.DeserializeObject<ScreenPicCBReport>(e.ActionData) is { Status: PicCBStatusEnum.Success, TotalLength: 45 });
            Assert.NotNull(done);
            Assert.Equal(45, JsonConvert.DeserializeObject<ScreenPicCBReport>(done.ActionData).SendLength);
            Assert.Null(ScreenDataK1TransService.ResoucesStream);
            // The start and three picture packets, each in a DInput report.
            Assert.Equal(4, WaitForWrites(pad, 4).Length);
            Disconnect(reportId);
        }

        [Fact]
        public void ScreenPictures_ToAK2DInputPad_GoGroupByGroupInItsReports_EachEndedAfterItsData_AndTheEndsAnswerIsTheResult()
        {
            const byte reportId = 209;
            var pad = Connect(reportId, 84);
            // Two pictures of two packets each (26 bytes a packet in a DInput report).
            var data = Enumerable.Range(0, 104).Select(i => (byte)i).ToArray();
            var bins = new[] { 0, 1 }.Select(g => Path.Combine(AppContext.BaseDirectory, $"k2-test-pic{g}.bin")).ToArray();
            File.WriteAllBytes(bins[0], data[..52]);
            File.WriteAllBytes(bins[1], data[52..]);
            var answer = new byte[32];
            answer[0] = 0x04; answer[1] = 0x23;

            _service.Send(FDGComPtoAction.APPLY_SCREEN_PIC, new ScreenPicReport { ReportId = reportId, ScreenPic = new ScreenPicModel { BinFullPaths = bins } });
            // The pad answers each report in turn, as its read loop does: 04 23, result 0, but it
            // refuses the second picture at its end (result 1).
            for (var answered = 0; answered < 8 && WaitForWrites(pad, answered + 1).Length > answered; answered++)
            {
                answer[2] = (byte)(answered == 7 ? 1 : 0);
                DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, answer));
            }

            Assert.NotNull(_service.WaitFor(FDGComPtoAction.ApplyScreenResult, e => JsonConvert.DeserializeObject<ScreenPicCBReport>(e.ActionData) is { Status: PicCBStatusEnum.TimeOut, CurrentGroupNum: 2 }));
            Thread.Sleep(200);
            // Per picture, in order: start D0, the data in D1 packets, end D2; nothing after the last.
            var writes = pad.Writes.ToArray();
            Assert.Equal(new byte[] { 0xD0, 0xD1, 0xD1, 0xD2, 0xD0, 0xD1, 0xD1, 0xD2 }, writes.Select(w => w[3]));
            Assert.Equal(data, writes.Where(w => w[3] == 0xD1).SelectMany(w => w[4..30]));
            Disconnect(reportId);
        }

        /// <summary>Takes what the service writes to a pad's HID stream.</summary>
        class Pad : HidSharp.Device
        {
            public override string DevicePath => "pad";
            public override string GetFileSystemName() => "pad";
            public override string GetFriendlyName() => "pad";
            protected override HidSharp.DeviceStream OpenDeviceDirectly(HidSharp.OpenConfiguration config) => new PadStream();
        }

        /// <summary>Takes only the pad's output report (report id 05, 32 bytes), as the pad does.</summary>
        class PadStream : HidSharp.DeviceStream
        {
            public readonly ConcurrentQueue<byte[]> Writes = new ConcurrentQueue<byte[]>();
            public Action<byte[]> Answer = _ => { };
            public PadStream() : base(new Pad()) { }
            public override void Write(byte[] buffer, int offset, int count)
            {
                if (count != DongleCommand.ReportLength || buffer[offset] != DongleCommand.ReportId)
                    throw new IOException("not a DInput output report");
                var report = buffer[offset..(offset + count)];
                Writes.Enqueue(report);
                Answer(report);
            }
            public override int Read(byte[] buffer, int offset, int count) => 0;
            public override void Flush() { }
            public override int ReadTimeout { get; set; }
            public override int WriteTimeout { get; set; }
            public override long Length => 0;
            public override long Position { get; set; }
            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Seek(long offset, SeekOrigin origin) => 0;
            public override void SetLength(long value) { }
        }

        /// <summary>A DInput pad that has reported before, so the manager knows its stream.</summary>
        static PadStream Connect(byte reportId, int deviceId)
        {
            var pad = new PadStream();
            UsbDataManager.gFdgDeviceDic[reportId] = new FDGDeviceInfo { DeviceId = deviceId, ConnectMode = "DInput" };
            HID.gDeviceStreamList[reportId] = pad;
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, new byte[32]));
            return pad;
        }

        /// <summary>
        /// The pad's answer to the device info request (04 F0 FF, device id in byte 3, EC in byte
        /// 15), as it gives it when opened.
        /// </summary>
        static void DeviceInfo(byte reportId, byte deviceId)
        {
            var info = new byte[32];
            info[0] = 0x04; info[1] = 0xF0; info[2] = 0xFF; info[3] = deviceId; info[15] = 0xEC;
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, info));
        }

        static void WaitUntil(Func<bool> done, int ms = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (!done() && DateTime.UtcNow < end) { Thread.Sleep(20); }
        }

        static void Disconnect(byte reportId)
        {
            HID.gDeviceStreamList.Remove(reportId);
            UsbDataManager.gFdgDeviceDic.Remove(reportId);
            UsbDataManager.FDGDeviceInfo = null;
        }

        /// <summary>
        /// The pad acknowledges each new packet (04 F0 FF, packet id in byte 3, EA in byte 15); a
        /// packet sent again is acknowledged again. The packets land in the list, in hex.
        /// </summary>
        static List<string> AckEachPacket(PadStream pad, byte reportId)
        {
            var packets = new List<string>();
            pad.Answer = packet =>
            {
                var hex = Convert.ToHexString(packet);
                int id;
                lock (packets)
                {
                    if (packets.LastOrDefault() != hex) packets.Add(hex);
                    id = packets.Count - 1;
                }
                Task.Run(() => Ack(reportId, id));
            };
            return packets;
        }

        /// <summary>The pad's acknowledgement of a packet (04 F0 FF, packet id in byte 3, EA in byte 15).</summary>
        static void Ack(byte reportId, int packetId)
        {
            var ack = new byte[32];
            ack[0] = 0x04; ack[1] = 0xF0; ack[2] = 0xFF; ack[3] = (byte)packetId; ack[15] = 0xEA;
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, ack));
        }

        /// <summary>What the pad was sent, in hex and in order, once count writes have come.</summary>
        static string[] WaitForWrites(PadStream pad, int count)
        {
            var end = DateTime.UtcNow.AddSeconds(5);
            while (pad.Writes.Count < count && DateTime.UtcNow < end) Thread.Sleep(20);
            return pad.Writes.Select(Convert.ToHexString).ToArray();
        }

        [Fact]
        public void FunctionSetting_ToADInputPad_IsWrittenAsItsDongleCommand()
        {
            const byte reportId = 202;
            var pad = Connect(reportId, 84);

            // The app's "eliminate jitter on" goes to the pad as status 0.
            _service.Send(FDGComPtoAction.TOGGLE_ELIMINATE_JITTER, new GamepadSetReport { ReportId = reportId, funcSetConfig = new FuncSetConfig { isTriggerEliminateJitter = true } });
            var end = DateTime.UtcNow.AddSeconds(5);
            while (pad.Writes.IsEmpty && DateTime.UtcNow < end) Thread.Sleep(20);

            Assert.True(pad.Writes.TryDequeue(out var written));
            Assert.Equal(DongleCommand.GetSetTriggerEliminateJitterCmd(0), written);
            HID.gDeviceStreamList.Remove(reportId);
            UsbDataManager.gFdgDeviceDic.Remove(reportId);
        }

        [Fact]
        public void ConfigApply_ToADInputPad_GoesOutPacketByPacketOnItsAcks_AndTheResultReachesTheApp()
        {
            const byte reportId = 204;
            var packets = AckEachPacket(Connect(reportId, 84), reportId);
            GamepadConfigBase.CurrentDeviceId = 84;
            var config = GamepadConfigUtilsV3.ConvertGPConfigByByte(LibCommonTests.V3ConfigBytes());
            int results = _service.Count(FDGComPtoAction.ApplyResult);

            _service.Send(FDGComPtoAction.APPLY_GAMEPAD_CONFIG, new GamepadConfigReport { ReportId = reportId, GamepadConfigId = 1, ConfigBean = config });

            Assert.Equal("True", _service.WaitFor(FDGComPtoAction.ApplyResult, after: results, ms: 8000)?.ActionData);
            var expected = DInputDataUtils.FormatterWriteFullData(GamepadConfigUtilsV3.ConvertByteByGPConfig(config).ToArray(), 1);
            Assert.Equal(expected.Select(p => Convert.ToHexString(p.ToArray())), packets);
            Disconnect(reportId);
        }

        [Fact]
        public void ConfigApply_ToAnXInputPadThatGaveNoConfigVersionYet_IsDroppedWithoutAnUnhandledException()
        {
            // Its config version is none of 1 to 3, so no packets can be built for it.
            XInputDataManager.BuildDataAndWrite(new FDGDeviceInfo { ConnectMode = "XInput" }, new GamepadConfigReport { GamepadConfigId = 1, ConfigBean = new AllConfigBean() });
        }

        [Fact]
        public void FlashConfig_ToADInputPad_GoesOutAsTheAppFramedIt_AndAPadThatNeverAcksIsGivenUp()
        {
            const byte reportId = 205;
            var pad = Connect(reportId, 84);
            // The app sends the packets that changed, framed as its ConfigManager builds them.
            var appPacket = DInputDataUtils.FormatterWriteFullData(LibCommonTests.V3ConfigBytes().ToArray(), 1)[1];
            var report = new GamepadTmpConfigReport { ReportId = reportId, CFGId = 1, ConfigByteList = new Dictionary<int, List<byte>> { [1] = appPacket } };

            // A pad that never acknowledges fails the write after 3 s and frees the writer: the
            // watchdog reports it, then the write itself.
            _service.Send(FDGComPtoAction.SET_GAMEPAD_TMP_CONFIG, report);
            Assert.NotNull(_service.WaitFor(FDGComPtoAction.WriteFlashConfigCB, e => e.ActionData == "False", after: 1));
            var packets = AckEachPacket(pad, reportId);
            _service.Send(FDGComPtoAction.SET_GAMEPAD_TMP_CONFIG, report);

            Assert.NotNull(_service.WaitFor(FDGComPtoAction.WriteFlashConfigCB, e => e.ActionData == "True"));
            Assert.Single(_service.Events, e => e.ActionNew == FDGComPtoAction.WriteFlashConfigCB && e.ActionData == "True");
            // The flash start packet (23: start index, count, A0, config id), then the app's packet as it came.
            Assert.Equal(2, packets.Count);
            Assert.StartsWith("05A5230101A001", packets[0]);
            Assert.Equal(Convert.ToHexString(appPacket.ToArray()), packets[1]);
            Disconnect(reportId);
        }

        [Fact]
        public void FlashConfig_InTwoGroups_IsReportedFailed_WhenThePadNeverAckedTheFirstGroup()
        {
            const byte reportId = 208;
            var pad = Connect(reportId, 84);
            var appPacket = DInputDataUtils.FormatterWriteFullData(LibCommonTests.V3ConfigBytes().ToArray(), 1)[1];
            var report = new GamepadTmpConfigReport { ReportId = reportId, CFGId = 1, ConfigByteList = new Dictionary<int, List<byte>> { [1] = appPacket, [3] = appPacket } };
            // Group 3 goes first and is never acknowledged; group 1's start packet and its own
            // packet are.
            var silent = false;
            pad.Answer = packet =>
            {
                var hex = Convert.ToHexString(packet);
                if (hex.StartsWith("05A523")) silent = hex.StartsWith("05A52303");
                if (!silent) Task.Run(() => Ack(reportId, hex.StartsWith("05A523") ? 0 : 1));
            };
            int results = _service.Count(FDGComPtoAction.WriteFlashConfigCB);

            _service.Send(FDGComPtoAction.SET_GAMEPAD_TMP_CONFIG, report);

            // The watchdog's answer, then the write's own.
            Assert.Equal("False", _service.WaitFor(FDGComPtoAction.WriteFlashConfigCB, after: results + 1, ms: 8000)?.ActionData);
            Assert.Contains(pad.Writes, p => Convert.ToHexString(p).StartsWith("05A5230101A001"));
            Disconnect(reportId);
        }

        [Fact]
        public void ConfigApply_ToAK1DInputPad_SendsEachTriggerExtensionPacketAfterTheAckOfTheOneBefore_WhenTheLastConfigAckComesLate()
        {
            const byte reportId = 209;
            var pad = Connect(reportId, 24);
            UsbDataManager.gFdgDeviceDic[reportId].FirmwareVersion = "6.4.4.5";
            UsbDataManager.gFdgDeviceDic[reportId].ExtChipInfo = new FDGDeviceExtChipInfo { ExtCpuVerion = "2.1.4" };
            GamepadConfigBase.CurrentDeviceId = 24;
            var config = GamepadConfigUtilsV3.ConvertGPConfigByByte(LibCommonTests.V3ConfigBytes());
            var main = DInputDataUtils.FormatterWriteFullData(GamepadConfigUtilsV3.ConvertByteByGPConfig(config).ToArray(), 1).Select(p => Convert.ToHexString(p.ToArray())).ToList();
            var ext = DInputDataUtils.GetExtConfigListByConfig(GamepadConfigUtilsV1.GetExtFullConfigListByConfig(config)).Select(p => Convert.ToHexString(p.ToArray())).ToList();
            // The last config packet is acknowledged only after the first extension packet came,
            // and that one 50 ms later. Extension packets can be alike, so they are acknowledged
            // by their order; one sent again before its acknowledgement keeps its number.
            var acked = new HashSet<string>();
            int early = 0, extCount = 0;
            string lastExt = null;
            void AckOf(int id, string name) { lock (acked) acked.Add(name); Ack(reportId, id); }
            pad.Answer = packet =>
            {
                var hex = Convert.ToHexString(packet);
                var m = main.IndexOf(hex);
                if (m == main.Count - 1 || m < 0 && !ext.Contains(hex)) return;
                int e = -1;
                lock (acked)
                {
                    if (m < 0 && hex == lastExt && !acked.Contains("e" + (extCount - 1))) e = extCount - 1;
                    else if (m < 0) { e = extCount++; lastExt = hex; if (e > 0 && !acked.Contains("e" + (e - 1))) early++; }
                }
                Task.Run(async () =>
                {
                    if (e == 0)
                    {
                        await Task.Delay(20);
                        AckOf(main.Count - 1, "m");
                        await Task.Delay(50);
                    }
                    if (e >= 0) AckOf(e, "e" + e); else AckOf(m, "m");
                });
            };
            int results = _service.Count(FDGComPtoAction.ApplyResult);

            _service.Send(FDGComPtoAction.APPLY_GAMEPAD_CONFIG, new GamepadConfigReport { ReportId = reportId, GamepadConfigId = 1, ConfigBean = config });

            Assert.Equal("True", _service.WaitFor(FDGComPtoAction.ApplyResult, after: results, ms: 8000)?.ActionData);
            Assert.Equal((0, ext.Count), (early, extCount));
            Disconnect(reportId);
        }

        [Fact]
        public void SaveRandomIdSwitchAndAllSettings_OfADInputPad_AreAnsweredToTheApp()
        {
            const byte reportId = 206;
            var pad = Connect(reportId, 84);
            // The pad answers each 50 xx request with 04 F0 FF 50 xx and its data, 01 02 03.
            pad.Answer = packet =>
            {
                if (packet[2] != 0x50) return;
                var reply = new byte[32];
                reply[0] = 0x04; reply[1] = 0xF0; reply[2] = 0xFF; reply[3] = 0x50; reply[4] = packet[3]; reply[5] = 1; reply[6] = 2; reply[7] = 3;
                Task.Run(() => DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, reply)));
            };

            _service.Send(FDGComPtoAction.SAVE_FLASH_CONFIG, new GamepadConfigSaveReport { ReportId = reportId, randomId = 7 });
            _service.Send(FDGComPtoAction.READ_RANDOM_ID, new GamepadRandomConfigReport { ReportId = reportId, GamepadConfigId = 1 });
            _service.Send(FDGComPtoAction.CHANGE_GAMEPAD_CONFIG, new SwitchConfigReport { ReportId = reportId, ConfigId = 1 });
            _service.Send(FDGComPtoAction.SCAN_ALL_GAMEPAD_CONFIG, new GamepadSetReport { ReportId = reportId });

            T Answer<T>(FDGComPtoAction action) => JsonConvert.DeserializeObject<T>(_service.WaitFor(action)?.ActionData ?? "null");
            Assert.True(Answer<GamepadConfigSaveReport>(FDGComPtoAction.SaveAllConfig)?.status);
            var random = Answer<GamepadRandomConfigReport>(FDGComPtoAction.GetGamepadRandomConfig);
            Assert.Equal((258, 3), (random?.GamepadConfigId, random?.RandomId));
            Assert.Equal("True", _service.WaitFor(FDGComPtoAction.SwitchConfigCB)?.ActionData);
            Assert.True(Answer<GamepadSetReport>(FDGComPtoAction.GamepadConfigMapStatus)?.funcSetConfig.GamepadMapConfigStatus);
            Disconnect(reportId);
        }

        [Fact]
        public void KeyboardMapping_PressesTheMappedKeyForADInputPadsButton_UnlessTheAppSwitchedItOff()
        {
            const byte reportId = 207;
            Connect(reportId, 84);
            var config = new AllConfigBean { KeyMapping = new List<KeyMappingBean> { new KeyMappingBean { KeyId = 4, MapType = KeyMapType.Keyboard, MapData = "K" } } };
            _service.Send(FDGComPtoAction.APPLY_KBMO_SPECIFY_CONFIG, new GamepadConfigReport { ReportId = reportId, GamepadConfigId = 1, ConfigBean = config });
            // The pad's live report (04 FE): sticks centred (80 in bytes 17, 19, 21, 22), key A is
            // bit 4 of byte 9.
            void Input(bool a)
            {
                var report = new byte[32];
                report[0] = 0x04; report[1] = 0xFE; report[17] = report[19] = report[21] = report[22] = 0x80; report[9] = (byte)(a ? 0x10 : 0);
                DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, report));
            }

            // Pressed until the mapping has arrived.
            WaitUntil(() => { Input(false); Input(true); return VelvoroVkeyMouHelper.Held.Contains("K"); });
            Assert.Contains("K", VelvoroVkeyMouHelper.Held);
            Input(false);
            Assert.DoesNotContain("K", VelvoroVkeyMouHelper.Held);
            _service.Send(FDGComPtoAction.SMART_VIRTUAL, new KeyMouServiceReport { isOpen = false });
            WaitUntil(() => !UsbDataManager.IsOpenKeyMouFunc);
            Input(true);

            Assert.DoesNotContain("K", VelvoroVkeyMouHelper.Held);
            _service.Send(FDGComPtoAction.SMART_VIRTUAL, new KeyMouServiceReport { isOpen = true });
            WaitUntil(() => UsbDataManager.IsOpenKeyMouFunc);
            Disconnect(reportId);
        }

        [Fact]
        public void KeyCounts_OfAnXInputPad_AreSaved_AfterADInputPadWithNoCountRecordWasCurrent()
        {
            const byte dinput = 212, xinput = 213;
            var file = AppDomain.CurrentDomain.BaseDirectory + @"logs\data\calData.txt";
            // As the service starts, no pad has a key count record yet.
            typeof(KeyCountService).GetField("_keyCountData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            KeyCountService.CurrentMac = null;
            File.Delete(file);
            // A DInput pad answers a 50 xx request (config switch) and so is the current pad
            // until the service's 5-second pass has saved the counts.
            var reply = new byte[32];
            new byte[] { 0x04, 0xF0, 0xFF, 0x50, 0x05, 1 }.CopyTo(reply, 0);
            Connect(dinput, 84);
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(dinput, reply));
            WaitUntil(() => File.Exists(file), 8000);
            Disconnect(dinput);

            // The XInput pad, through the filter driver's callback: its info (A5 10, device id 25,
            // MAC 01 02 03 04), then A (bit 4 of byte 17) pressed twice, sticks centred.
            void Driver(params byte[] from14)
            {
                var report = new byte[32];
                from14.CopyTo(report, 14);
                var item = Marshal.AllocHGlobal(Marshal.SizeOf<PXBOX_DATA_ITEM>());
                Marshal.StructureToPtr(new PXBOX_DATA_ITEM { usbData = report }, item, false);
                XInputDataManager.GetCurrentInstance().CallbackDataReceive(item, 0);
                Marshal.FreeHGlobal(item);
            }
            XInputDataManager.GetCurrentInstance().AddFDgInfo(xinput, new FDGDeviceInfo { ConnectMode = "XInput" });
            Driver(0xA5, 0x10, 25, 1, 2, 3, 4);
            foreach (var a in new byte[] { 0x10, 0, 0x10, 0 }) Driver(0, 0, 0, a, 0, 0, 0, 128, 128, 128, 128);
            var mac = UsbDataManager.gFdgDeviceDic[xinput].DeviceMac;
            int CountOfA()
            {
                try { return JsonConvert.DeserializeObject<KeyCountListModel>(File.ReadAllText(file)).Datas.Single(d => d.Mac == mac).KeyCount["A"]; }
                catch (Exception) { return -1; }
            }

            WaitUntil(() => CountOfA() == 2, 12000);
            Assert.Equal(2, CountOfA());
            Disconnect(xinput);
        }

        [Fact]
        public void Turbo_OfADInputPad_IsReadAndSetOnThePad_AndTheReadAnswerReachesTheApp()
        {
            const byte reportId = 208;
            var pad = Connect(reportId, 84);
            var burst = new KeyBurstModel { KeyId = 4, TriggerType = 1, Frequence = 10 };

            _service.Send(FDGComPtoAction.READ_KEYBURST_CONFIG, new KeyBurstReport { ReportId = reportId, KeyBrustInfo = burst });
            _service.Send(FDGComPtoAction.SET_KEYBURST_CONFIG, new KeyBurstReport { ReportId = reportId, KeyBrustInfo = burst });

            var expected = new[] { XinputCommand.getBurstCommand(4), XinputCommand.getBurstSetCommand(burst) };
            Assert.Equal(expected.Select(c => Convert.ToHexString(DongleCommand.Frame(c))).Order(), WaitForWrites(pad, 2).Order());
            // The pad's answer to the read, 04 F0 FF 60 02: key 4, trigger type 1, frequency 15.
            var reply = new byte[32];
            new byte[] { 0x04, 0xF0, 0xFF, 0x60, 0x02, 4, 1, 15 }.CopyTo(reply, 0);
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, reply));

            var read = JsonConvert.DeserializeObject<KeyBurstModel>(_service.WaitFor(FDGComPtoAction.GetKeyBurstCB)?.ActionData ?? "{}");
            Assert.Equal((4, 1, 15), ((int)read.KeyId, (int)read.TriggerType, (int)read.Frequence));
            Disconnect(reportId);
        }

        [Fact]
        public void TriggerVibration_ToADInputPad_SetsBothTriggersWithItsDongleCommands()
        {
            const byte reportId = 210;
            var pad = Connect(reportId, 84);

            _service.Send(FDGComPtoAction.SET_TRIGGER_VIBRATION, new TriggerVibReport { ReportId = reportId, triggerVibModel = new TriggerVibModel { BindType = TriggerVibBindType.Type1 } });

            byte[] keyCodeData = { 1, 0, 1, 0, 0, 0 };
            Assert.Equal(new byte[] { 1, 2 }.Select(t => Convert.ToHexString(DongleCommand.GetK1TempAutoTrigger(t, keyCodeData))).Order(), WaitForWrites(pad, 2).Order());
            Disconnect(reportId);
        }

        [Fact]
        public void GameModTriggers_ReachADInputPadThatGaveItsInfo_AsItsDongleCommands()
        {
            const byte reportId = 211;
            // Only this DInput pad is connected; it gives its info (a K1, 24) when opened.
            UsbDataManager.FDGDeviceInfo = null;
            var pad = Connect(reportId, 24);
            DeviceInfo(reportId, 24);
            // A mod's packet, as the mod listener hands it on: left and right trigger settings.
            var packet = JsonConvert.DeserializeObject<LibCommon.Resources.Packet>("{\"instructions\":[{\"type\":1,\"parameters\":[0,1,19,6,11,21,31,41,3]},{\"type\":1,\"parameters\":[0,2,19,7,12,22,32,42,4]}]}");

            BELTAZO.DualSenseUdp.triggerValueListener.onTriggerValue(packet);

            // The K1's extension chip query (sent on its info), then both triggers.
            var expected = new[] { DongleCommand.getK1ExtensionChipInfo(), DongleCommand.GetK1TempAutoTrigger(1, new byte[] { 6, 11, 21, 31, 41, 3 }), DongleCommand.GetK1TempAutoTrigger(2, new byte[] { 7, 12, 22, 32, 42, 4 }) };
            Assert.Equal(expected.Select(Convert.ToHexString).Order(), WaitForWrites(pad, 3).Order());
            Disconnect(reportId);
        }

        [Fact]
        public void ScreenInfo_OfADInputPad_IsAskedForAndItsAnswerReachesTheApp()
        {
            const byte reportId = 203;
            var pad = Connect(reportId, 24);

            _service.Send(FDGComPtoAction.GET_GAMEPAD_SCREEN_INFO, new ScreenInfoReport { ReportId = reportId });
            var end = DateTime.UtcNow.AddSeconds(5);
            while (pad.Writes.Count < 2 && DateTime.UtcNow < end) Thread.Sleep(20);
            // Both requests go out; the writes are not awaited, so either may land first.
            Assert.Equal(new[] { DongleCommand.getScreenSleepTimeCmd(), DongleCommand.getScreenStatusBarCmd() }.Select(Convert.ToHexString).Order(),
                         pad.Writes.Select(Convert.ToHexString).Order());
            // The pad's status-bar answer, passed through the receiver (04 F0 FF): F2 03, then the
            // status bar and resource states.
            var reply = new byte[32];
            reply[0] = 0x04; reply[1] = 0xF0; reply[2] = 0xFF; reply[3] = 0xF2; reply[4] = 0x03; reply[5] = 1; reply[6] = 2;
            DInputDataManager.GetCurrentInstance().CallbackDataReceive(new Report(reportId, reply));

            var info = _service.WaitFor(FDGComPtoAction.UpdateScreenInfo, e => JsonConvert.DeserializeObject<ScreenInfoReport>(e.ActionData).ReportId == reportId);
            Assert.NotNull(info);
            var screen = JsonConvert.DeserializeObject<ScreenInfoReport>(info.ActionData).ScreenInfo;
            Assert.Equal((1, 2), ((int)screen.statusbarStatus, (int)screen.resourceStatus));
            HID.gDeviceStreamList.Remove(reportId);
            UsbDataManager.gFdgDeviceDic.Remove(reportId);
        }

        [Fact]
        public void DriverState_IsAnsweredWithWhetherTheFilterDriverCanWrite()
        {
            _service.Send(FDGComPtoAction.GET_DRIVER_STATE, "");

            Assert.Equal("False", _service.WaitFor(FDGComPtoAction.GetDriverInfoCB)?.ActionData);
        }

        [Fact]
        public void DongleDeviceInfoCommand_HasTheKeyItsReplyIsMatchedBy()
        {
            var manager = DInputDataManager.GetCurrentInstance();
            var reply = new byte[32];
            reply[15] = 0xEC;

            Assert.Equal(manager.GetCmdKey(DongleCommand.getDeviceInfoInAndroid()), manager.GetCmdKey(reply, true, true));
            Assert.Equal(DongleCommand.ReportLength, DongleCommand.getReadConfigCommand(3).Length);
        }

        [Fact]
        public void LedConfig_BytesRoundTrip_AndShortInputGivesNone()
        {
            var config = new AllConfigBean { Basic = new BasicBean() };
            config.Basic.NewLedConfig.Type = 2;
            config.Basic.NewLedConfig.LedMode = 5;
            config.Basic.NewLedConfig.LedGroups[15] = new LedGroup();
            config.Basic.NewLedConfig.LedGroups[15].Units[9] = new LedUnit { R = 1, G = 2, B = 3 };

            var bytes = GamepadConfigUtilsV2.ConvertByteByLedConfig(config);
            var back = GamepadConfigUtilsV2.ConvertLEDConfigByByte(bytes);

            Assert.Equal((LibCommon.Constant.LedPackLengthNew + 1) * 10, bytes.Count);
            Assert.Equal((2, 5), (back.Type, back.LedMode));
            Assert.Equal((1, 2, 3), ((int)back.LedGroups[15].Units[9].R, (int)back.LedGroups[15].Units[9].G, (int)back.LedGroups[15].Units[9].B));
            Assert.Null(GamepadConfigUtilsV2.ConvertLEDConfigByByte(bytes.Take(100).ToList()));
        }
    }
}
