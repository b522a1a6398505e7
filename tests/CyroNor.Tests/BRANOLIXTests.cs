/*
 * Checks two parts of the BRANOLIX integration: the upload job, which here fails while preparing a
 * query and sends nothing to the FTP folder, and the barcodes and weight that a packing list line
 * computes from its own fields.
 */
using CyroNor.BRANOLIX;
using Xunit;

namespace CyroNor.Tests
{
    public class BRANOLIXTests
    {
        [DbFact]
        public void UploadStopsAtThePackingListQueryThatSqliteCannotRun() {
            using var db = new TestDatabase();
            using var ftp = new FtpFolder("branolix");
            // Every key gets the CyroNor.BRANOLIX. prefix, and the FTP values point the job at the
            // FtpFolder opened above, so that folder's file list shows what was uploaded.
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("DepositCode", "SEDE"), ("AttachmentPath", System.IO.Path.GetTempPath()),
                ("FTP.Server", FtpFolder.Server), ("FTP.User", "cyronor"), ("FTP.Password", "cyronor"), ("FTP.Path", "branolix") })
                db.Setting("CyroNor.BRANOLIX." + key, value);
            db.Sql(SftpDrop.Data);

            var run = Start.Run("BRANOLIX.Upload", "1");

            // Exit code 1 with an empty folder shows the failure stops the job before any file is
            // written.
            Assert.Equal(1, run.ExitCode);
            Assert.Contains("An error occurred while preparing the command definition", run.Output);
            Assert.Empty(ftp.Files());
        }

        [Fact]
        public void PackingListLineWeighsThePalletWithItsGoods() {
            var line = new BRANOLIXManagerItem { Art_Cliente = "REF9", Quantita = 250, OrderDocNumber = "PO200", RowNumber = 1, ConaiWeight = 120, PalletWeight = 25 };

            Assert.Equal(("(91)REF9(37)25000", "(10)00PO20001(90)05000"), (line.Barcode1, line.Barcode2));
            // 250 pieces of 120 g on a 25 kg pallet; a weight unit (type 7) counts the quantity itself; no weight at all gives 0.
            Assert.Equal(55m, line.Peso);
            // With type 7 the quantity is taken as the weight, so 250 + 25 = 275.
            line.MU_type = 7;
            Assert.Equal(275m, line.Peso);
            Assert.Equal(0m, new BRANOLIXManagerItem { Quantita = 250, PalletWeight = 25 }.Peso);
        }
    }
}
