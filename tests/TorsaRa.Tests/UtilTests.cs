/*
 * Checks a level-gated logger by writing a fresh GUID marker and searching log files for it, then
 * checks an averaging stack and byte helpers against worked values. The logger tests toggle the
 * static LevelController.Enable and set it back to false.
 */
using Util;
using Util.Algorithm;
using Util.LevelLogger;
using Xunit;

namespace TorsaRa.Tests
{
    [Collection("Cooler")]
    public class UtilTests
    {
        static bool Logged(string marker)
        {
            Thread.Sleep(500);
            // True if any .log file under the base directory, searched recursively, contains the
            // marker; the fresh GUID keeps lines from earlier runs from matching.
            return Directory.GetFiles(AppContext.BaseDirectory, "*.log", SearchOption.AllDirectories)
                            .Any(f => File.ReadAllText(f).Contains(marker));
        }

        [Fact]
        public void LoggerWritesOnlyWhenEnabled()
        {
            var log = new Logger();
            var marker = Guid.NewGuid().ToString();
            LevelController.Enable = false;
            log.Info(this, "off " + marker);
            Assert.False(Logged("off " + marker));
            LevelController.Enable = true;
            log.Warn(this, "on " + marker);
            Assert.True(Logged("on " + marker));
            LevelController.Enable = false;
        }

        [Fact]
        public void LoggerDropsLevelsAboveTheLimit()
        {
            var log = new Logger();
            var marker = Guid.NewGuid().ToString();
            // With the limit at 1, the depth-2 error should be dropped and the depth-1 error kept.
            log.SetLimit(this, 1);
            LevelController.Enable = true;
            log.Error(this, 2, "deep " + marker);
            log.Error(this, 1, "shallow " + marker);
            Assert.True(Logged("shallow " + marker));
            Assert.False(Logged("deep " + marker));
            LevelController.Enable = false;
        }

        [Fact]
        public void AvgStackAveragesTheLastNonZeroValues()
        {
            var avg = new AvgStack(3);
            Assert.Equal(0, avg.Avg());
            foreach (var v in new[] { 9, 1, 0, 2, 4 })
                avg.Push(v);
            // The expected 2 fits 1, 2 and 4, with the 0 skipped and the 9 pushed out: 7 / 3
            // truncates to 2.
            Assert.Equal(2, avg.Avg());
            avg.Clear();
            Assert.Equal(0, avg.Avg());
        }

        [Fact]
        public void BytesSplitPickAndConvert()
        {
            Assert.Equal(new[] { 4, 4, 2 }, Bytes.SplitMsg(new byte[10], 4).Select(c => c.Length));
            // Three bits starting at bit 2 of 10110100 are 101, which is 5.
            Assert.Equal(5, Bytes.GetBitValue(0b10110100, 2, 3));
            Assert.Equal(1, Bytes.GetOneBit(0b100, 2));
            Assert.Equal(new byte[] { 3, 4 }, Bytes.GrepBytes(new byte[] { 1, 2, 3, 4 }, 2, 2));
            // Reading 2 bytes at offset 2 of a 3-byte array runs past the end, and two zero bytes
            // are expected.
            Assert.Equal(new byte[2], Bytes.GrepBytes(new byte[] { 1, 2, 3 }, 2, 2));
            Assert.Equal(0x1234, Bytes.Bytes2UShort(Bytes.UShort2Bytes(0x1234)));
        }
    }
}
