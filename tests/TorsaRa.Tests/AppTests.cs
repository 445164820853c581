/*
 * Unit tests for the app's shared helpers: fan-speed gear tables, the default gamepad config and
 * its LED bytes, the per-device local config store, the merge of remote and saved trigger-game
 * lists, the macro round trip between pad and local form, and macro import. The config store tests
 * build a store from a device with a unique MAC, fill four slots, act on it, read the list back
 * from disk, and remove the device folder in a finally block. The macro import test writes into
 * the macro directory and a temp file and deletes every file it made, even when an assertion
 * fails.
 */
using LibCommon.Model;
using LibCommon.Model.GamepadConfigBean;
using LibCommon.Utils;
using Middleware.Base;
using Newtonsoft.Json;
using TorsaRa.Common.Config;
using TorsaRa.Common.Database;
using TorsaRa.Common.Model.Game;
using TorsaRa.Common.Utils;
using Xunit;

namespace TorsaRa.Tests
{
    public class AppTests
    {
        // The cooler page's gear selectors: three rows of three points for a BS2, four for a BS2 Pro.
        [Fact]
        public void GearPointsAndDefaultLevelHaveSpeeds()
        {
            // Each tuple pairs a device type with its number of gear rows: 3 for BS2 and 4 for
            // both Pro types. Every row must give a nonzero speed at each of its three points, and
            // a nonzero default speed.
            foreach (var (type, modes) in new[] { (TestBLEDeviceType.BS2, 3), (TestBLEDeviceType.BS2Pro, 4), (TestBLEDeviceType.BS2ProIP, 4) })
            {
                for (var mode = 0; mode < modes; mode++)
                {
                    for (var point = 0; point < 3; point++)
                        Assert.NotEqual(0, FanSpeedHelper.GetFanSpeedModeByIndex(type, mode, point).speed);
                    Assert.NotEqual(0, FanSpeedHelper.GetDefaultFanSpeed(type, mode));
                }
            }
        }

        // New, the create dialog and "restore defaults" give the LED page a new-LED part that the
        // config's LED bytes carry.
        [Fact]
        public void DefaultConfigHasTheLedPartItsBytesCarry()
        {
            var config = GamePadDefaultConfig.GetDefaultConfigV1("AppTests", "xinput", 0).Config;
            // Seven is set so that the assertion below can find it in the byte list.
            config.Basic.NewLedConfig.Light_scale = 7;
            var bytes = GamepadConfigUtilsV2.ConvertByteByLedConfig(config);
            // The LED byte list is 500 bytes long, and Light_scale is at index 6.
            Assert.Equal(500, bytes.Count);
            Assert.Equal(7, bytes[6]);
        }

        [Fact]
        public void NewAndCopiedConfigsStayListedAfterReading()
        {
            // A new GUID in the MAC makes each run's device new; the folder removed in finally is
            // the one under the firmware name.
            var device = new FDGDeviceInfo { DeviceMac = "AA:BB:" + Guid.NewGuid().ToString("N"), FirmwareName = "AppTests" };
            var db = new GameConfigDb(device);
            try
            {
                // Each config takes its LocalCfgId from GetMaxLocalCfgID just before it is added,
                // so the four slots get the IDs the store hands out one by one.
                for (int slot = 0; slot < 4; slot++)
                    db.AddGameConfigs(new GameConfig { GPCfgId = slot, LocalCfgId = db.GetMaxLocalCfgID(), Name = "L" + slot });
                // A new config built from the first listed one and a copy of the second: 4 + 2 = 6
                // configs must be read back.
                GameConfig added = db.NewAddGameConfig(db.gameConfigLs[0], "new");
                GameConfig copied = db.CopyGameConfig(db.gameConfigLs[1]);

                var listed = db.ReadLocalConfig().Select(c => c.LocalCfgId).ToList();
                Assert.Equal(6, listed.Count);
                Assert.Contains(added.LocalCfgId, listed);
                Assert.Contains(copied.LocalCfgId, listed);
            }
            finally
            {
                // Recursive delete of the device folder, so that the next test starts with no
                // saved configs.
                Directory.Delete(AppContext.BaseDirectory + "/config/localConfig/device_AppTests", true);
            }
        }

        // The config manager saves its own copy of the config, not the listed object.
        [Fact]
        public void UpdatedConfigCopyIsSaved()
        {
            var device = new FDGDeviceInfo { DeviceMac = "AA:BB:" + Guid.NewGuid().ToString("N"), FirmwareName = "AppTests" };
            var db = new GameConfigDb(device);
            try
            {
                for (int slot = 0; slot < 4; slot++)
                    db.AddGameConfigs(new GameConfig { GPCfgId = slot, LocalCfgId = db.GetMaxLocalCfgID(), Name = "L" + slot });
                // The update passes a new object that shares only slot 1's LocalCfgId, so the
                // saved name can only come from this object.
                db.UpdateGameConfigs(new GameConfig { GPCfgId = 1, LocalCfgId = db.gameConfigLs[1].LocalCfgId, Name = "edited" });

                Assert.Equal("edited", db.ReadLocalConfig()[1].Name);
            }
            finally
            {
                Directory.Delete(AppContext.BaseDirectory + "/config/localConfig/device_AppTests", true);
            }
        }

        // The remote trigger list may come in another order than the saved one.
        [Fact]
        public void MergedTriggerGamesKeepTheirOwnPaths()
        {
            var remote = new List<GameListTriggerModel> { new() { Id = 2 }, new() { Id = 1 } };
            var local = new List<GameListTriggerModel> { new() { Id = 1, GamePath = "one.exe" }, new() { Id = 2, GamePath = "two.exe" } };

            var merged = LocalTriggerGameConfig.MergeList(remote, local);

            // Remote order 2, 1 and local order 1, 2: the merged list keeps the remote order, yet
            // each entry gets the path saved under its own Id, so "two.exe" comes first.
            Assert.Equal(new[] { "two.exe", "one.exe" }, merged.Select(g => g.GamePath));
        }

        // A macro read from the pad, with a stick event between two buttons, is sent back with
        // its buttons at the times the pad recorded.
        [Fact]
        public void MacroReadFromThePadIsWrittenBackWithTheSameTimes()
        {
            // Button 4 down at 0, the stick event (161, state 2) at 150, button 4 up at 200,
            // button 5 down at 300 and up at 350.
            var steps = new List<MacroActionBeanGP>
            {
                new() { Btn = 4, State = 1, TriggerTime = 0 }, new() { Btn = 161, State = 2, TriggerTime = 150 },
                new() { Btn = 4, State = 0, TriggerTime = 200 }, new() { Btn = 5, State = 1, TriggerTime = 300 },
                new() { Btn = 5, State = 0, TriggerTime = 350 },
            };
            var read = MacroUtils.ResolveGamepadMacroToLocalMacro(new OneMacroBeanGP { Btn = 4, ListStep = steps }, 0, false);

            var written = MacroUtils.ConvertMacro(new KeyMappingBean { KeyId = 4, OneMacroNewAction = read });

            // Releases (state 0) and button 160 are dropped, which leaves button 4 down, the stick
            // event and button 5 down, at 0, 150 and 300.
            Assert.Equal(new[] { 0, 150, 300 }, written.ListStep.Where(s => s.State != 0 && s.Btn != 160).Select(s => s.TriggerTime));
        }

        // A macro file exported from another macro keeps that macro's file name; importing it
        // next to the macro must not overwrite it.
        [Fact]
        public void ImportedMacroKeepsAnExistingMacroFile()
        {
            var dir = MacroUtils.CurrentPath + MacroUtils.ConfigDirPath;
            Directory.CreateDirectory(dir);
            var steps = new System.Collections.ObjectModel.ObservableCollection<MacroNewActionBean> { new MacroNewActionBean { Btn = 4, Duration = 30 } };
            // The existing macro file is named after the macro, "AppTestsMine".
            File.WriteAllText(dir + "AppTestsMine.macro", JsonConvert.SerializeObject(new OneMacroNewBean { Name = "AppTestsMine", FileName = "AppTestsMine.macro", ListStep = steps }));
            var export = Path.GetTempFileName();
            // The export carries a different macro name but the same file name as the existing
            // file.
            File.WriteAllText(export, JsonConvert.SerializeObject(new OneMacroNewBean { Name = "AppTestsTheirs", FileName = "AppTestsMine.macro", ListStep = steps }));
            OneMacroNewBean imported = null;
            try
            {
                imported = MacroUtils.ImportMacro(export);

                // The existing file must still hold its own macro, so the import did not write
                // over it.
                Assert.Equal("AppTestsMine", JsonConvert.DeserializeObject<OneMacroNewBean>(File.ReadAllText(dir + "AppTestsMine.macro")).Name);
                // The import must still be saved, under the file name it reports.
                Assert.True(File.Exists(dir + imported.FileName));
            }
            finally
            {
                File.Delete(export);
                File.Delete(dir + "AppTestsMine.macro");
                if (imported != null) File.Delete(dir + imported.FileName);
            }
        }
    }
}
