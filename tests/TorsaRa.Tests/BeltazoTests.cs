/*
 * Integration tests for the service's game-mod watcher, run against the shared ServiceFixture. A
 * test saves a one-game list to GameListPath and sends SET_MOD_CONFIG. The game's process name is
 * this test process's own name, so the game counts as running, and the service reports mod starts
 * as ServiceAutoTriggerNotify messages. Trigger packets sent over UDP to loopback port 7878 come
 * back as ServiceAutoTriggerUDPNotify reports. Static device info set for a test is cleared again
 * before that test's asserts.
 */
using System.Net.Sockets;
using System.Text;
using BELTAZO;
using GameController.ServiceHandler.DataManager;
using GameControllerService.Service;
using LibCommon.Model;
using LibCommon.Model.ProtocolModel;
using Newtonsoft.Json;
using Xunit;

namespace TorsaRa.Tests
{
    /// <summary>
    /// Tests in the "Service" collection share one ServiceFixture instance.
    /// </summary>
    [Collection("Service")]
    public class BeltazoTests
    {
        private readonly ServiceFixture _service;

        public BeltazoTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Every report the service sends carries a GameModTriggerReport as JSON in ActionData.
        /// </summary>
        private static GameModTriggerReport Report(FDGComProtocolData e) => JsonConvert.DeserializeObject<GameModTriggerReport>(e.ActionData);

        [Fact]
        public void ModConfig_WithItsGameRunning_StartsTheMod_AndTriggerPacketsOnTheModPortReachTheXInputPad()
        {
            // The app saves the game list and applies it; this test process plays the game, and a
            // script that sleeps plays the mod, at the path the watcher builds (plain names here).
            const string modName = "TorsaRaTestMod";
            var modFolder = AppDomain.CurrentDomain.BaseDirectory + "..\\mods";
            Directory.CreateDirectory(modFolder);
            // The mod is a shell script that sleeps for 60 s, so its process stays alive for the
            // whole test. It gets the .exe name that the watcher builds.
            File.WriteAllText(modFolder + "\\" + modName + ".exe", "#!/bin/sh\nexec sleep 60\n");
            // Gives the owner read, write and execute rights on Unix, so that the script can be
            // started.
            File.SetUnixFileMode(modFolder + "\\" + modName + ".exe", UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            var game = new GameListTriggerModel
            {
                Id = 9001, GameName = "Test game", IsNeedStartMod = 1, IsOpen = true, MapMode = AutoTriggerMapMode.Lannomex,
                ProcessGameName = System.Diagnostics.Process.GetCurrentProcess().ProcessName, ProcessGameNames = new List<string>(),
                ProcessGameModName = modName, ModStartType = 1, ModPath = "mods\\", ModName = modName + ".exe"
            };
            // The list must be on disk before SET_MOD_CONFIG is sent.
            File.WriteAllText(ServiceFixture.GameListPath, JsonConvert.SerializeObject(new[] { game }));
            _service.Send(FDGComPtoAction.SET_MOD_CONFIG, game);

            // Waits up to 12 s for a report about game 9001. It must also say that the mod was
            // started.
            var started = _service.WaitFor(FDGComPtoAction.ServiceAutoTriggerNotify, e => Report(e).GameMod?.Id == game.Id, 12000);
            Assert.NotNull(started);
            Assert.True(Report(started).IsModSuccess);

            // An XInput device is set just for the UDP part, so that trigger data has a pad to go
            // to.
            UsbDataManager.FDGDeviceInfo = new FDGDeviceInfo { DeviceId = 24, ConnectMode = "XInput" };
            // One instruction of type 1, the left trigger as the last assertion shows, with nine
            // parameters.
            var parameters = new object[] { 0, 1, 19, 5, 10, 20, 30, 40, 2 };
            var packet = Encoding.ASCII.GetBytes("{\"instructions\":[{\"type\":1,\"parameters\":" + JsonConvert.SerializeObject(parameters) + "}]}");
            using var mod = new UdpClient();
            FDGComProtocolData dataOk = null;
            // Sends the packet up to ten times, waiting 500 ms after each, about 5 s in all, and
            // stops at the first report that the data for this game was taken.
            for (var i = 0; i < 10 && dataOk == null; i++)
            {
                mod.Send(packet, packet.Length, "127.0.0.1", 7878);
                dataOk = _service.WaitFor(FDGComPtoAction.ServiceAutoTriggerUDPNotify, e => Report(e).IsDataSuccess && Report(e).GameMod?.Id == game.Id, 500);
            }
            UsbDataManager.FDGDeviceInfo = null;

            // The service must have kept the left-mode data as the same JSON array of parameters
            // that the packet carried.
            Assert.NotNull(dataOk);
            // The left-trigger instruction went out as the K1 trigger command.
            Assert.Equal(JsonConvert.SerializeObject(parameters), ((GameTriggerModService)DualSenseUdp.triggerValueListener).lastLeftModeData);
        }

        // Forza's mod folder is the app's own folder, so its mod is installed with the app.
        [Fact]
        public void ForzaMod_InTheAppFolder_IsReportedInstalled()
        {
            Assert.True(GameUtils.IsGameModInstalledType1(GameConstance.GAME_FORZA));
        }

        [Fact]
        public void ModConfig_WithItsGameRunning_ButNoModAtItsPath_IsNotReportedAsStarted()
        {
            const string modName = "TorsaRaMissingMod";
            // Same game setup as the first test, but under ID 9002 and with no mod file written at
            // the mod path.
            var game = new GameListTriggerModel
            {
                Id = 9002, GameName = "Test game", IsNeedStartMod = 1, IsOpen = true, MapMode = AutoTriggerMapMode.Lannomex,
                ProcessGameName = System.Diagnostics.Process.GetCurrentProcess().ProcessName, ProcessGameNames = new List<string>(),
                ProcessGameModName = modName, ModStartType = 1, ModPath = "mods\\", ModName = modName + ".exe"
            };
            File.WriteAllText(ServiceFixture.GameListPath, JsonConvert.SerializeObject(new[] { game }));
            _service.Send(FDGComPtoAction.SET_MOD_CONFIG, game);

            // Waits 10 s for a successful start of game 9002; a report for this game with
            // IsModSuccess false would still pass.
            Assert.Null(_service.WaitFor(FDGComPtoAction.ServiceAutoTriggerNotify, e => Report(e).GameMod?.Id == game.Id && Report(e).IsModSuccess, 10000));
        }
    }
}
