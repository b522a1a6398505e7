/*
 * Checks that the IF_PRESSA jobs validate their settings first. With PesoUnitarioBalla missing,
 * the readings job fails with a message naming it. Once it is set, each of the three jobs still
 * fails, but for another reason.
 */
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>The press's database is reached through OLE DB, which works on Windows only: the jobs run up to that call.</summary>
    public class IF_PRESSATests
    {
        [DbFact]
        public void EveryJobNeedsTheWholeConfigurationBeforeItReachesThePress() {
            using var db = new TestDatabase();
            db.Setting("CyroNor.IF_PRESSA.IsConnected", "true");
            db.Setting("CyroNor.IF_PRESSA.DBConnectionString", "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=pressa.accdb");
            db.Setting("CyroNor.IF_PRESSA.CodFamigliaProdotto", "MAC");
            db.Setting("CyroNor.IF_PRESSA.CodArticolo", "BALLA");
            db.Setting("CyroNor.IF_PRESSA.CodMacchina", "PRESSA1");
            db.Setting("CyroNor.IF_PRESSA.CodDeposito", "D1");

            var unconfigured = Start.Run("IF_PRESSA.GetReadings");
            // The setting is added only after the first run, so that run sees every other value
            // except this one.
            db.Setting("CyroNor.IF_PRESSA.PesoUnitarioBalla", 450);

            Assert.Equal((1, "PesoUnitarioBalla mancante"), (unconfigured.ExitCode, unconfigured.Error.Trim()));
            // Each array is a job name followed by its arguments, and exit code 1 without the
            // missing-setting message shows the job got past the settings check.
            foreach (var job in new[] { new[] { "IF_PRESSA.Write", "true", "false", "true", "10", "12", "1200", "3" }, new[] { "IF_PRESSA.GetWritings" }, new[] { "IF_PRESSA.GetReadings", "2025-01-01", "-", "5" } }) {
                var result = Start.Run(job);
                Assert.Equal(1, result.ExitCode);
                Assert.DoesNotContain("mancante", result.Error);
            }
        }
    }
}
