/*
 * Runs the ZenneRia outbound export for one delivery note. It checks the JSON and text files put
 * on the SFTP server and the sync row the export records.
 */
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class ZenneRiaTests
    {
        [DbFact]
        public void SendOutboundsUploadsTheJsonAndTextFilesAndRecordsTheSync() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("zenneria", new[] { "" });
            // Both format settings are 1, so both a JSON and a text file are expected.
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("CustomerCode", "C1"), ("AttachmentPath", drop.Local), ("ShouldUseJSONFormat", "1"), ("ShouldUseTXTFormat", "1"),
                ("FTP.Server", "127.0.0.1"), ("FTP.HostKey", SftpDrop.HostKey), ("FTP.User", "cyronor"), ("FTP.Password", "cyronor"), ("FTP.Path", "zenneria") })
                db.Setting("CyroNor.ZenneRia." + key, value);
            // After the shared base rows, adds what the export reads: a city with a province, a
            // destination external code, the customer's private code, a product category and note
            // 3 with one row on one pallet of 100.
            db.Sql(SftpDrop.Data + @"
INSERT INTO Currencies (Id, Code) VALUES (1, 'EUR'); INSERT INTO CarriageTypes (Id, Code) VALUES (1, 'F'); INSERT INTO TransportTypes (Id, Code) VALUES (1, 'V');
INSERT INTO Provinces (Id, Code) VALUES (1, 'VR'); INSERT INTO Cities (Id, Name, ProvinceId) VALUES (1, 'Verona', 1);
UPDATE Destinations SET CityId = 1, ExternalCode = '77'; UPDATE Customers SET PrivateCode = 'Z1';
INSERT INTO ProductCategories (Id, Code) VALUES (1, 'PF'); UPDATE Products SET ProductCategoryId = 1;
INSERT INTO ProductTransactions (Id, TransactionTypeId, DepositId, CustomerId, InvoiceCustomerId, DestinationId, CurrencyId, CarriageTypeId, TransportTypeId, DocumentNumber, DocumentDate)
    VALUES (3, 10, 2, 1, 1, 1, 1, 1, 1, 'DDT7', '2026-03-04');
INSERT INTO ProductTransactionRows (ProductTransactionId, ProductId, MainMeasureUnitId, InvoiceMeasureUnitId, RowNumber, MainQuantity, InvoiceQuantity, ValuePerUnit, InvoiceValuePerUnit, UdcNumber, DeliveryId, Description1)
    VALUES (3, 1, 1, 3, 0, 200, 24, 0.06, 0.5, 2, 1, 'Scatola');
INSERT INTO ProductTransactionRowPallets (ProductTransactionRowId, PalletId, Quantity) SELECT Id, 1, 100 FROM ProductTransactionRows WHERE ProductTransactionId = 3;");

            // 3 is the Id of the seeded note.
            Assert.Equal(0, Start.Run("ZenneRia.SendOutbounds", "3").ExitCode);

            // Each file name joins the note date as yyyyMMdd with the document number.
            Assert.Equal(new[] { "20260304-DDT7.json", "20260304-DDT7.ven" }, drop.Files("zenneria"));
            var json = drop.Client.ReadAllText("zenneria/20260304-DDT7.json");
            Assert.Contains("\"COD_CLIENTE\":\"Z1\",\"DATA_BOLLA\":\"20260304\",\"NUM_BOLLA\":\"DDT7\"", json);
            // Numbers are written as integers scaled by 10000: 200 pieces give 2000000, 2 UDC give
            // 20000, 24 square meters give 240000 and a price of 0.5 gives 5000000.
            Assert.Contains("\"QTY1_UM\":\"PZ\",\"QTY1\":2000000,\"NUM_COLLI\":20000,\"QTY2_UM\":\"MQ\",\"QTY2\":240000,\"PREZZO_UNIT\":5000000", json);
            var ven = drop.Client.ReadAllText("zenneria/20260304-DDT7.ven");
            // The text starts with the private code Z1 padded to five characters, then the note
            // date.
            Assert.StartsWith("Z1   2026030400DDT70001", ven);
            // One pallet group of one 100-piece pallet, then two empty groups: three blocks of 16.
            Assert.Contains("0001000000000100" + new string('0', 32) + new string(' ', 653), ven);
            using var context = db.Context();
            // The export records one sync row of type ZenneRia for transaction 3.
            Assert.Equal("ZenneRia", context.ProductTransactionSyncs.Single(x => x.ProductTransactionId == 3).Type);
        }
    }
}
