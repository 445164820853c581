using Util;
using Util.Algorithm;
using Xunit;

namespace TorsaRa.Tests
{
    public class UtilTests
    {
        [Fact]
        public void Placeholder() => Assert.Equal(new byte[] { 0x34, 0x12 }, Bytes.UShort2Bytes(0x1234));
    }
}
