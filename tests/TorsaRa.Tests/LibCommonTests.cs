/*
 * Checks the shared library end to end through its public calls: the 15-byte command packets and
 * their additive checksum, the v3 gamepad config turned from bytes into objects and back, the UDP
 * link between app and service, key counting from input reports, the firmware-version rules, the
 * boot-loader scan and the flash diff. V3ConfigBytes builds one 830-byte config that two tests
 * read, and the round-trip tests compare a conversion in one direction with the conversion back.
 * The UDP tests pair two SocketClients on mirrored ports and wait at most five seconds on
 * TaskCompletionSources completed by the receive callbacks. The key-count tests share
 * KeyCountService's static queue and the calData.txt file under the base directory, and delete
 * that file first so every count starts from zero.
 */
using System.Text;
using LibCommon;
using LibCommon.Command;
using LibCommon.Config;
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Resources;
using LibCommon.Services;
using LibCommon.Services.Data;
using LibCommon.Services.FirmwareDriver.WchIsp;
using LibCommon.Utils;
using Newtonsoft.Json;
using Xunit;

namespace TorsaRa.Tests
{
    // The key count test shares KeyCountService with the running service's 5-second pass.
    [Collection("Service")]
    public class LibCommonTests
    {
        [Fact]
        public void XinputCommand_PacketHasHeaderCommandAndAdditiveChecksum()
        {
            var packet = XinputCommand.getSendData(0x21, 0x02, new byte[] { 0x10, 0xF0 });

            Assert.Equal(15, packet.Length);
            Assert.Equal(new byte[] { 0xA5, 0x21, 0x02, 0x10, 0xF0 }, packet.Take(5).ToArray());
            // The expected checksum sums only the five bytes shown: 165 + 33 + 2 + 16 + 240 = 456,
            // and 456 mod 256 gives 200 at index 14, the last byte of the 15.
            Assert.Equal((0xA5 + 0x21 + 0x02 + 0x10 + 0xF0) % 256, packet[14]);
        }

        [Fact]
        public void ModTriggerJson_BecomesK1TriggerCommand_AndWrongParameterCountGivesNoPacket()
        {
            // The UDP mod packet as GameTriggerModService reads it: left trigger (1), mode 19,
            // mode bytes 3..7 and the start position at 8.
            var packet = Triggers.JsonToPacket("{\"instructions\":[{\"type\":1,\"parameters\":[0,1,19,5,10,20,30,40,2]}]}");
            var p = packet.instructions.Single();
            Assert.Equal(InstructionType.Trigger, p.type);
            // Picks parameters 3 to 7 and 8, so the mode array here is { 5, 10, 20, 30, 40, 2 },
            // six bytes.
            var mode = Enumerable.Range(3, 5).Select(i => Convert.ToByte(p.parameters[i])).Append(Convert.ToByte(p.parameters[8])).ToArray();

            var cmd = XinputCommand.GetK1TempAutoTrigger(0x01, mode);

            Assert.Equal(new byte[] { 0xA5, (byte)CommandDic.SubCmdId["K1CmdID"], 6, 0, 1, 5, 10, 20, 30, 40, 2 }, cmd.Take(11).ToArray());
            // The checksum is compared with CrcData run on a copy, so nothing CrcData does to its
            // argument can change cmd before cmd[14] is read.
            Assert.Equal(XinputCommand.CrcData((byte[])cmd.Clone())[14], cmd[14]);
            // With five mode bytes instead of six the builder gives a packet of all zeros rather
            // than throwing, and the test holds it to that.
            Assert.All(XinputCommand.GetK1TempAutoTrigger(0x01, mode.Take(5).ToArray()), b => Assert.Equal(0, b));
        }

        internal static List<byte> V3ConfigBytes()
        {
            // Every byte not set below stays 0xFF, so the round trip in
            // ConfigV3_BytesToConfigAndBack must also write back the untouched filler exactly.
            var bytes = Enumerable.Repeat((byte)0xFF, 830).ToList();
            bytes[0] = 1; bytes[1] = 3; bytes[2] = 84;   // v3.1, 84 packets
            bytes[3] = 32;                              // LED header
            bytes[140] = 15; bytes[141] = 40; bytes[142] = 50; // motion zero, sensitivity X, Y
            bytes[145] = 0; bytes[154] = 1;             // vibration on, trigger vibration off
            // Keys sit three bytes apart from offset 13, so the 32 keys fill bytes 13 to 108; the
            // lines after this loop overwrite keys 0, 5 and 2.
            for (var key = 0; key < 32; key++)
            {
                bytes[13 + key * 3] = 0xFF; // identity
                bytes[14 + key * 3] = 1;
                bytes[15 + key * 3] = 0;
            }
            bytes[13 + 0] = 4;                     // Up -> A
            bytes[13 + 5 * 3] = 7; bytes[15 + 5 * 3] = 15; // B -> X with turbo 15
            bytes[13 + 2 * 3] = 32; bytes[14 + 2 * 3] = 0; // Down -> macro
            // One macro on Down, two steps of button 4 at 25 and 50 (10 ms units), interval 5.
            var macro = new byte[] { 1, 0, 0, 0, 0, 0, 2, 2, 0, 0, 25, 0, 4, 1, 50, 0, 4, 0 };
            // The 18 macro bytes land at 230 to 247.
            for (var i = 0; i < macro.Length; i++) bytes[230 + i] = macro[i];
            bytes[820] = 5;
            var name = Encoding.Unicode.GetBytes("Test".PadRight(8, '\0'));
            // "Test" padded to 8 chars is 16 bytes in UTF-16, filling 770 to 785.
            for (var i = 0; i < 16; i++) bytes[770 + i] = name[i];
            return bytes;
        }

        [Fact]
        public void ConfigV3_BytesToConfigAndBack_GiveThePadItsOwnBytes()
        {
            var bytes = V3ConfigBytes();
            // A static, so it stays at 84 for whatever runs after this test in the same process.
            GamepadConfigBase.CurrentDeviceId = 84;

            var config = GamepadConfigUtilsV3.ConvertGPConfigByByte(bytes);

            Assert.Equal("3.1", config.Version);
            Assert.Equal("Test", config.Name.TrimEnd('\0'));
            var up = config.KeyMapping[0];
            Assert.True(up.IsMap);
            Assert.Equal(("Up", "A", "4"), (up.Key, up.MapKey, up.MapData));
            Assert.Equal(LibCommon.Model.GamepadConfigBean.KeyMapType.Burst, config.KeyMapping[5].MapType);
            Assert.False(config.KeyMapping[1].IsMap);
            Assert.Equal("unknown", config.KeyMapping[25].Key); // id with no key name

            // The step times 25 and 50 from the macro bytes come back multiplied by 10: 250 and
            // 500.
            Assert.Equal(new[] { 250, 500 }, config.Macro.ListMacro[0].ListStep.Select(s => s.TriggerTime));

            // Converting back must give all 830 bytes unchanged, filler and macro included, not
            // just the fields asserted above.
            Assert.Equal(bytes, GamepadConfigUtilsV3.ConvertByteByGPConfig(config));
        }

        [Fact]
        public void ConfigV3_ShortBytesThrow_AndLaterConversionsStillWork()
        {
            var shortBytes = V3ConfigBytes().Take(300).ToList();

            // 300 bytes stops short of the blocks read from 770 on, so reading throws an
            // ArgumentException or one derived from it.
            Assert.ThrowsAny<ArgumentException>(() => GamepadConfigUtilsV3.ConvertGPConfigByByte(shortBytes));
            // A full config read right after the failure still works, so the failed read leaves
            // nothing behind that breaks the next one.
            Assert.NotNull(GamepadConfigUtilsV3.ConvertGPConfigByByte(V3ConfigBytes()));
            // An empty list gives null instead of an exception.
            Assert.Null(GamepadConfigUtilsV3.ConvertGPConfigByByte(new List<byte>()));
        }

        [Fact]
        public void ConfigV3_DefaultConfigTurnsIntoBytesThatReadBackTheSame()
        {
            // As the app's new config and restore default build it: the default with a slot's LEDs.
            var config = GamepadConfigUtilsV3.GetDefaultConfig(84);
            config.Basic = new BasicBean(84, 2);
            var bytes = GamepadConfigUtilsV3.ConvertByteByGPConfig(config);

            // Read back, every block is where it was written: the same length, and the name (near
            // the end) still empty.
            var back = GamepadConfigUtilsV3.ConvertGPConfigByByte(bytes);
            // The default has no name, so after stripping the padding zeros it reads back as an
            // empty string.
            Assert.Equal("", back.Name.TrimEnd((char)0));
            // A second write from the read-back config has the same byte count, which would not
            // hold if a block had shifted.
            Assert.Equal(bytes.Count, GamepadConfigUtilsV3.ConvertByteByGPConfig(back).Count);
        }

        [Fact]
        public async Task Udp_AppCommandReachesServiceUnderItsCaseName_AndEventsComeBack()
        {
            // The service sends to P and listens on P+1; the app does the mirror image.
            var port = SocketClientManager.FindAvailablePort(17777, 1000);
            var service = new SocketClient("127.0.0.1", port, port + 1);
            var app = new SocketClient("127.0.0.1", port + 1, port);
            var atService = new TaskCompletionSource<SocketClient.OBTAROPackageInfo>();
            var atApp = new TaskCompletionSource<SocketClient.OBTAROPackageInfo>();
            // TrySetResult keeps only the first package, so if the heartbeat got through it would
            // be the one checked and the assertions below would fail.
            _ = service.ReceiveData(m => atService.TrySetResult(m));
            _ = app.ReceiveData(m => atApp.TrySetResult(m));

            app.Send(DataTransCommandBuilder.BuildHeartCmd()); // 4 bytes: dropped by the receiver
            var request = new FDGComProtocolData { ActionNew = FDGComPtoAction.READ_GAMEPAD_CONFIG, ActionData = "{\"ReportId\":1}" };
            app.Send(DataTransCommandBuilder.BuildEventMsgCmd(JsonConvert.SerializeObject(request)));

            // WaitAsync throws a TimeoutException after five seconds, so a lost packet fails the
            // test instead of hanging it.
            var msg = await atService.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(((ushort)SocketClient.OBTAROPackageDataPrefix.OBTARO_PACKAGE_COMMAND).ToString(), msg.Key);
            var received = JsonConvert.DeserializeObject<FDGComProtocolData>(msg.Body);
            // The app's READ_GAMEPAD_CONFIG reaches the service as
            // ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_REQUEST, with its ActionData passed through
            // unchanged.
            Assert.Equal(FDGComPtoAction.ACTION_RECEIVE_FOR_GAMEPAD_CONFIG_REQUEST, received.ActionNew);
            Assert.Equal(request.ActionData, received.ActionData);

            service.Send(DataTransCommandBuilder.BuildEventMsgCmd("{\"ActionNew\":5}"));
            var evt = await atApp.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // Traffic from the service to the app carries the passthrough module number as its
            // key, not the command prefix seen at the service.
            Assert.Equal(((ushort)SocketClient.MOUDLE.MOUDLE_PASSTHROUGH).ToString(), evt.Key);
            Assert.Equal(FDGComPtoAction.UpdateGamepadConfig, JsonConvert.DeserializeObject<FDGComProtocolData>(evt.Body).ActionNew);
        }

        [Fact]
        public async Task Udp_ClosedServiceClientEndsItsReceiving_AndItsPortServesTheNextStart()
        {
            // As the service stops and starts again: its client is closed, then made anew on the
            // same ports.
            var port = SocketClientManager.FindAvailablePort(18777, 1000);
            var stopped = new SocketClient("127.0.0.1", port, port + 1);
            var receiving = stopped.ReceiveData(m => { });
            stopped.Close();
            // WhenAny returns whichever task ends first; Same proves it was the receive task and
            // not the five-second delay.
            Assert.Same(receiving, await Task.WhenAny(receiving, Task.Delay(5000)));
            Assert.True(receiving.IsFaulted);

            // A new client is bound on the same two ports right after the Close, which only works
            // once the old socket has let them go.
            var service = new SocketClient("127.0.0.1", port, port + 1);
            var app = new SocketClient("127.0.0.1", port + 1, port);
            var atService = new TaskCompletionSource<SocketClient.OBTAROPackageInfo>();
            _ = service.ReceiveData(m => atService.TrySetResult(m));
            app.Send(DataTransCommandBuilder.BuildEventMsgCmd("{\"ActionNew\":5}"));
            Assert.Equal("{\"ActionNew\":5}", (await atService.Task.WaitAsync(TimeSpan.FromSeconds(5))).Body);
            service.Close();
            app.Close();
        }

        [Fact]
        public void KeyCount_CountsAReleaseFromQueuedXInputReports()
        {
            var file = AppDomain.CurrentDomain.BaseDirectory + @"logs\data\" + "calData.txt";
            // Deleted first so counts saved by an earlier run or test cannot add to the ones
            // checked below.
            File.Delete(file);
            KeyCountService.InitData("AA:BB:CC:DD");
            // Raw XInput reports as the filter driver delivers them: sticks centred, A is bit 4
            // of byte 17.
            byte[] Report(byte buttons)
            {
                var raw = new byte[32];
                raw[17] = buttons;
                // Bytes 21 to 24 at 128 keep both sticks centred, so no JL or JR push is counted.
                raw[21] = raw[22] = raw[23] = raw[24] = 128;
                return raw;
            }
            // A held in two reports, then released: a press that spans several reports must count
            // once, which the assertion on A expects.
            foreach (var raw in new[] { Report(0x10), Report(0x10), Report(0x00) })
            {
                // Queued in the same hex-string form that GetBytesByString reads back when drained
                // below.
                KeyCountService.RecordQueue.Enqueue(CommonUtils.byteToHexString(DataUtils.XInputFormatOperateEventData(raw)));
            }
            while (KeyCountService.RecordQueue.Count > 0)
            {
                KeyCountService.GetBytesByString(KeyCountService.RecordQueue.Dequeue());
            }
            // Writes the counts to calData.txt, which the test then reads back from disk.
            KeyCountService.UpdateCalData();

            var saved = JsonConvert.DeserializeObject<KeyCountListModel>(File.ReadAllText(file));
            var counts = saved.Datas.Single(d => d.Mac == "AA:BB:CC:DD").KeyCount;
            Assert.Equal(1, counts["A"]);
            Assert.Equal(0, counts["B"] + counts["JL"] + counts["JR"]);
        }

        [Fact]
        public void KeyCount_CountsAStickHeldAcrossSavesOncePerPush()
        {
            var file = AppDomain.CurrentDomain.BaseDirectory + @"logs\data\" + "calData.txt";
            File.Delete(file);
            KeyCountService.InitData("AA:BB:CC:EE");
            // Operate data: left stick X in byte 0, 0x80 is centred. The service saves every pass.
            const string centred = "80:80:80:80:00:00:00:00:00:00:", pushed = "FF:80:80:80:00:00:00:00:00:00:";
            // Traced: the first push is counted, it is still held across two saves without
            // counting again, it returns to centre, and the second push counts once more, giving
            // JL 2.
            foreach (var line in new[] { centred, pushed, null, pushed, null, centred, pushed, null })
            {
                if (line == null) KeyCountService.UpdateCalData();
                else KeyCountService.GetBytesByString(line);
            }

            var saved = JsonConvert.DeserializeObject<KeyCountListModel>(File.ReadAllText(file));
            Assert.Equal(2, saved.Datas.Single(d => d.Mac == "AA:BB:CC:EE").KeyCount["JL"]);
        }

        [Fact]
        public void VersionRules_SetPacketCountAndConfigVersionByFirmware()
        {
            FDGDeviceInfo Pad(int id, string fw) => new FDGDeviceInfo { DeviceId = id, FirmwareVersion = fw };

            var k1Old = Pad(24, "6.4.4.4");
            var k1New = Pad(24, "6.4.4.5");
            var k2V3 = Pad(84, GameHandleListDic.ProtocalVersionList[84]);
            var k2V2 = Pad(84, "6.8.1.1");
            var k2TwoDigits = Pad(84, "6.8.1.10"); // newer than the listed 6.8.1.2
            foreach (var pad in new[] { k1Old, k1New, k2V3, k2V2, k2TwoDigits }) pad.UpdageGamepadConfigInfo();

            Assert.Equal(((int)Constant.PackLength, 1), (k1Old.PackageLength, k1Old.ConfigVersion));
            Assert.Equal(((int)Constant.PackLengthV1New, 1), (k1New.PackageLength, k1New.ConfigVersion));
            Assert.Equal(((int)Constant.PackLengthNewV3, 3), (k2V3.PackageLength, k2V3.ConfigVersion));
            Assert.Equal(((int)Constant.PackLengthNew, 2), (k2V2.PackageLength, k2V2.ConfigVersion));
            Assert.Equal(((int)Constant.PackLengthNewV3, 3), (k2TwoDigits.PackageLength, k2TwoDigits.ConfigVersion));
            Assert.True(k1New.IsK1Serial() && k2V2.IsK2Serial() && !k2V2.IsK1Serial());
            // IsK2Serial is an extension method, so it can be called on null and gives false there
            // instead of throwing.
            Assert.False(((FDGDeviceInfo)null).IsK2Serial());
        }

        [Fact]
        public void WchIspScan_RestartedWithinItsPoll_ReportsTheDevice()
        {
            // The firmware window restarts the scan with Stop and Start, here half-way through the
            // first scan's one-second poll; the stand-in always has one boot-loader device.
            var isp = new WchIspManager();
            var found = new TaskCompletionSource<FDGDeviceFirmware>();
            isp.DeviceConnected += (_, device) => found.TrySetResult(device);
            isp.StartDeviceScan();
            // Half a second lands inside the first scan's one-second poll, so Stop and Start
            // happen while that poll is still in progress.
            Thread.Sleep(500);
            isp.StopDeviceScan();
            isp.StartDeviceScan();

            // Wait returns false after five seconds with no DeviceConnected, failing the
            // assertion.
            Assert.True(found.Task.Wait(TimeSpan.FromSeconds(5)));
            Assert.True(found.Task.Result.IsConnect && isp.IsConnected);
            // Stops the scan again so its polling does not carry on past the test.
            isp.StopDeviceScan();
        }

        [Fact]
        public void FlashDiff_SendsOnlyChangedPacketsGroupedIntoRuns()
        {
            List<List<byte>> Packets(params byte[] firsts) => firsts.Select(b => new List<byte> { b, 0 }).ToList();
            var last = Packets(0, 1, 2, 3, 4, 5);
            // Compared with the last list, indices 1, 2 and 4 changed to 9, and index 6 has no
            // earlier packet, so it counts as changed too.
            var current = Packets(0, 9, 9, 3, 9, 5, 6);

            var diffs = DataUtils.FindConfigByteListDifferences(current, last);
            var runs = DataUtils.GroupContinuousIndices(diffs);

            // The differences are sorted before comparing, as the order of a dictionary's keys is
            // not relied on.
            Assert.Equal(new[] { 1, 2, 4, 6 }, diffs.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 1, 4, 6 }, runs.Keys);
            // Indices 1 and 2 are adjacent and form one run of two starting at 1; 4 and 6 stand
            // alone as runs of one, with keys in ascending order.
            Assert.Equal(new[] { 2, 1, 1 }, runs.Values.Select(r => r.Count));
            // Comparing a list with itself gives no differences at all.
            Assert.Empty(DataUtils.FindConfigByteListDifferences(last, last));
        }
    }
}
