using LibCommon.Model;
using TorsaRa.Common.Database;
using TorsaRa.Common.Model.Game;
using Xunit;

namespace TorsaRa.Tests
{
    public class AppTests
    {
        [Fact]
        public void NewAndCopiedConfigsStayListedAfterReading()
        {
            var device = new FDGDeviceInfo { DeviceMac = "AA:BB:" + Guid.NewGuid().ToString("N"), FirmwareName = "AppTests" };
            var db = new GameConfigDb(device);
            try
            {
                for (int slot = 0; slot < 4; slot++)
                    db.AddGameConfigs(new GameConfig { GPCfgId = slot, LocalCfgId = db.GetMaxLocalCfgID(), Name = "L" + slot });
                GameConfig added = db.NewAddGameConfig(db.gameConfigLs[0], "new");
                GameConfig copied = db.CopyGameConfig(db.gameConfigLs[1]);

                var listed = db.ReadLocalConfig().Select(c => c.LocalCfgId).ToList();
                Assert.Equal(6, listed.Count);
                Assert.Contains(added.LocalCfgId, listed);
                Assert.Contains(copied.LocalCfgId, listed);
            }
            finally
            {
                Directory.Delete(AppContext.BaseDirectory + "/config/localConfig/device_AppTests", true);
            }
        }
    }
}
