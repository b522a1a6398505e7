/*
 * Runs the Evrarex transfer and trip planning jobs against the same SFTP server and data as the
 * Drarotix tests. The remote folders sit directly under the evrarex root, which the job gets
 * through the FTP.Path setting. The checks show the Evrarex code 200000 and the deposit's
 * IDEvrarex value E1, where Drarotix shows 01, and that the trip plan keeps its file name on
 * upload.
 */
using Xunit;

namespace CyroNor.Tests
{
    public class EvrarexTests
    {
        private const string Root = "evrarex";

        private static SftpDrop Setup(TestDatabase db) {
            // No inbound folders are made, since these jobs only upload.
            var drop = new SftpDrop(Root, new[] { "ART", "OUT/ORF", "OUT/ORC" }, "SLO20OF", "Article", "SLO20OC");
            db.Setting("CyroNor.Evrarex.CustomerCode", "200000");
            db.Setting("CyroNor.Evrarex.AttachmentPath", drop.Local);
            db.Setting("CyroNor.Evrarex.IsConnected", "1");
            db.Setting("CyroNor.Evrarex.FTP.Server", "127.0.0.1");
            db.Setting("CyroNor.Evrarex.FTP.HostKey", SftpDrop.HostKey);
            db.Setting("CyroNor.Evrarex.FTP.User", "cyronor");
            db.Setting("CyroNor.Evrarex.FTP.Password", "cyronor");
            db.Setting("CyroNor.Evrarex.FTP.Path", Root);
            db.Sql(SftpDrop.Data);
            return drop;
        }

        [DbFact]
        public void TransferSendsTheArticlesAndTheOrderFile() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            Assert.Equal(0, Start.Run("Evrarex.SendTransfer", "1").ExitCode);

            Assert.EndsWith("200000;SCBOX1;Scatola;SADAFIN;PL;PZ\r\n", drop.Read(Root + "/ART"));
            var lines = drop.Read(Root + "/OUT/ORF").Split("\r\n");
            // E1 is the value of the IDEvrarex additional field of deposit 1.
            Assert.Equal("OFT;200000;ST;;OF;TRF1;20260302;;;;;;E1;;;;;;;;", lines[1]);
            // lines[3] is the second pallet's line; lines[2] holds the first.
            Assert.Equal("OFD;1;SCBOX1;;380000000000000022;;;PO200.01;;;;PL;1;100.000;6.000;;;;;;;;", lines[3]);
        }

        [DbFact]
        public void TripPlanningIsUploadedUnderTheNameItWasWritten() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            Assert.Equal(0, Start.Run("Evrarex.SendTripPlanning", "1").ExitCode);

            // The single uploaded file is named after trip TR1.
            Assert.Equal(new[] { "TR1.csv" }, drop.Files(Root + "/OUT/ORC"));
            Assert.Contains("OCD;0;SCBOX1;;;;;SO100.01;;PL;2;200.000;;;;;;;;;N", drop.Read(Root + "/OUT/ORC"));
        }
    }
}
