using Xunit;

namespace CyroNor.Tests
{
    public class StartTests
    {
        [Fact]
        public void UnknownJobIsSaidSoWithTheJobNames() {
            var result = Start.Run("NoSuchJob", "1");

            Assert.Equal(2, result.ExitCode);
            Assert.Contains("Unknown job 'NoSuchJob'", result.Error);
            Assert.Contains("PMOne.ImportRolls", result.Error);
        }
    }
}
