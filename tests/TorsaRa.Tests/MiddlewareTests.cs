/*
 * Checks that the settings cache round-trips through a file and that an RGBConfig casts to the
 * expected byte block. The constructor points HOME at a fresh temp folder that holds a Documents
 * folder, so the cache lands there; Dispose restores HOME and deletes the folder. HOME is
 * process-wide, and xUnit runs tests of one collection ("Cooler") one at a time.
 */
using System.Drawing;
using Middleware.Base;
using Middleware.Base.Struct.RGB;
using Middleware.Util;
using Xunit;

namespace TorsaRa.Tests
{
    // The settings cache lives in the user's documents folder: these tests point HOME at a
    // scratch folder holding one.
    [Collection("Cooler")]
    public class MiddlewareTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds HOME as it was before
        /// the redirect.
        /// </summary>
        readonly string home = Environment.GetEnvironmentVariable("HOME");
        readonly string scratch = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Where the cache is expected under the redirected HOME; nothing in this class creates the
        /// LannoMex folder before a write.
        /// </summary>
        string CacheFile => Path.Combine(scratch, "Documents", "LannoMex", "BS1InputConfigCache.fdg");

        public MiddlewareTests()
        {
            Environment.SetEnvironmentVariable("HOME", scratch);
            Directory.CreateDirectory(Path.Combine(scratch, "Documents"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.Delete(scratch, true);
        }

        [Fact]
        public void CacheWritesAndReadsTheSettings()
        {
            var saved = InputCollection.GetInstance(TestBLEDeviceType.BS2);
            Assert.Equal(TestBLEDeviceType.BS2, saved.TestBLEDeviceType);
            saved.IpId = 42;
            saved.SmartStartStopMode = SmartStartStopMode.INSTANT;
            saved.RGBConfig.LoopTime = 33;
            // WriteConfig writes the current instance, and ReadConfig then replaces it with a new
            // one, hence the NotSame check below.
            Assert.True(WriteableCache<InputCollection>.WriteConfig());
            Assert.True(File.Exists(CacheFile));

            Assert.True(WriteableCache<InputCollection>.ReadConfig());
            var read = InputCollection.GetInstance();
            Assert.NotSame(saved, read);
            Assert.Equal((42, SmartStartStopMode.INSTANT, 33), (read.IpId, read.SmartStartStopMode, (int)read.RGBConfig.LoopTime));
            // The device type read back is BS1, not the BS2 that was saved.
            Assert.Equal(TestBLEDeviceType.BS1, read.TestBLEDeviceType);
        }

        [Fact]
        public void MissingOrBrokenCacheKeepsTheSettings()
        {
            var current = InputCollection.GetInstance();
            // No cache file exists yet in the fresh folder, so the read fails.
            Assert.False(WriteableCache<InputCollection>.ReadConfig());
            Directory.CreateDirectory(Path.GetDirectoryName(CacheFile));
            File.WriteAllText(CacheFile, "{ broken");
            Assert.False(WriteableCache<InputCollection>.ReadConfig());
            // Neither failed read replaced the instance.
            Assert.Same(current, InputCollection.GetInstance());
        }

        [Fact]
        public void RgbBlockCarriesHeaderAndColours()
        {
            var cfg = new RGBConfig();
            cfg.SetColor(new List<Color> { Color.Red, Color.Lime }, RGBMode.BREATHE);
            var block = (byte[])cfg;

            // 306 bytes are a 6-byte header and ten 30-byte groups.
            Assert.Equal(306, block.Length);
            Assert.Equal(new byte[] { 0, 2, 0, 3, 15, 100 }, block[..6]);
            var group0 = block[6..36];
            Assert.Equal(new byte[] { 0, 0, 0, 255, 0, 0, 0, 0, 0, 0, 255, 0 }, group0[..12]);
            Assert.All(group0[12..], b => Assert.Equal(0, b));
            // With two colours the last group (276..306) repeats the first.
            Assert.Equal(group0, block[276..306]);
        }

        [Fact]
        public void RgbBlockOfSixGroupsEndsInZeros()
        {
            var cfg = new RGBConfig();
            cfg.SetMultiColors(new List<Color> { Color.Red, Color.Lime, Color.Blue, Color.White });
            var block = (byte[])cfg;

            Assert.Equal(306, block.Length);
            Assert.Equal(new byte[] { 0, 0, 255 }, block[66..69]);
            // Groups 0 to 2 (bytes 6..96) repeat as groups 3 to 5; the last four groups stay zero.
            Assert.Equal(block[6..96], block[96..186]);
            Assert.All(block[186..], b => Assert.Equal(0, b));
        }
    }
}
