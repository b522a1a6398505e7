/*
 * Tests how the program's entry point reports failures when run through Start.Run. An unknown job
 * ends with exit code 2 and a message that names the known jobs. An exception that nothing catches
 * ends with exit code 1 and only that exception's message.
 */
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

        [Fact]
        public void JobThatThrowsEndsWithItsMessageAndExitCodeOne() {
            // SAP.WriteProduct without its product id: nothing in the job catches the error.
            var result = Start.Run("SAP.WriteProduct");

            Assert.Equal(1, result.ExitCode);
            Assert.Equal("Index was outside the bounds of the array.", result.Error.Trim());
        }
    }
}
