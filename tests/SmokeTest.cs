using Xunit;

namespace paperCMD.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void Runs() => Assert.True(true);
    }
}
