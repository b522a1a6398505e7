/*
 * Imports delivery-note CSV files from an SFTP folder as inbound transactions. Several runs happen
 * in order: the first, with a wrong host key, must fail and touch nothing. After the real key is
 * set, the next run imports b100 and reports b200, whose purchase order does not exist, in an
 * error file. Re-uploading b100 and running again must add no second inbound.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class InkInboundTests
    {
        [DbFact]
        public void ImportCreatesTheInboundsOnceAndReportsTheFilesInError() {
            using var db = new TestDatabase();
            // The empty remote folder name makes only the ink root. The local import and errors
            // folders are created under the drop's attachment folder.
            using var drop = new SftpDrop("ink", new[] { "" }, "import", "errors");
            // The host key is deliberately not the server's, so the first run must refuse to log
            // in.
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("InboundTransactionTypeCode", "ENT"), ("ErrorFilePath", Path.Combine(drop.Local, "errors")),
                ("Ftp.Server", "127.0.0.1"), ("Ftp.HostKey", "SHA256:another"), ("Ftp.User", "cyronor"), ("Ftp.Password", "cyronor"), ("Ftp.Path", "ink"), ("Ftp.ImportPath", Path.Combine(drop.Local, "import")) })
                db.Setting("CyroNor.InkInbound." + key, value);
            db.Sql(@"INSERT INTO TransactionTypes (Id, Code) VALUES (20, 'ENT');
INSERT INTO Suppliers (Id, Code) VALUES (1, 'F1');
INSERT INTO Products (Id, Code, MainMeasureUnitId) VALUES (3, 'INK-BLUE', 2);
INSERT INTO PurchaseOrders (Id, DocumentNumber, SupplierId, DepositId, DocumentDate) VALUES (1, 'PO-INK-1', 1, 2, '2026-03-01');
INSERT INTO PurchaseOrderRows (PurchaseOrderId, ProductId, MainMeasureUnitId, InvoiceMeasureUnitId, ValuePerUnit, DeliveryDate) VALUES (1, 3, 2, 2, 3.2, '2026-03-05');");
            // Two rows of delivery note B100 for purchase order PO-INK-1 and supplier F1: lot L77
            // of 150 and lot L78 of 50.
            const string delivery = "B100;1;2026-03-05;PO-INK-1;F1;INK-BLUE;L77;150\nB100;2;2026-03-05;PO-INK-1;F1;INK-BLUE;L78;50\n";
            drop.Client.WriteAllText("ink/b100.csv", delivery);
            // PO-NONE matches no purchase order, so this file is the one expected in the error
            // report.
            drop.Client.WriteAllText("ink/b200.csv", "B200;1;2026-03-05;PO-NONE;F1;INK-BLUE;L79;10\n");

            // A server showing another host key gets no login, and its files are left alone.
            var impostor = Start.Run("InkInbound.ImportInbounds");
            // Exit code 1, and both files are still on the server.
            Assert.Equal(1, impostor.ExitCode);
            Assert.Equal(new[] { "b100.csv", "b200.csv" }, drop.Files("ink"));
            // Sets the real fingerprint before the runs that are meant to log in.
            db.Sql("UPDATE Settings SET Value = @key WHERE Name = 'HostKey'", ("@key", SftpDrop.HostKey));
            var first = Start.Run("InkInbound.ImportInbounds");
            // The same delivery note again is skipped.
            drop.Client.WriteAllText("ink/b100.csv", delivery);
            var second = Start.Run("InkInbound.ImportInbounds");

            // The first run ends with 1 while b200 goes to the error file. The second, with only
            // the repeated b100, ends with 0.
            Assert.Equal((1, 0), (first.ExitCode, second.ExitCode));
            // Both files leave the remote folder, the failing b200 included.
            Assert.Empty(drop.Files("ink"));
            var errors = File.ReadAllText(Directory.GetFiles(Path.Combine(drop.Local, "errors")).Single());
            Assert.Contains("b200.csv", errors);
            Assert.DoesNotContain("b100.csv", errors);
            using var context = db.Context();
            // Single proves the repeated B100 added no transaction. Deposit 2 and type 20 come
            // from the purchase order and the ENT code setting.
            var inbound = context.ProductTransactions.Single();
            Assert.Equal(("B100", 1, 2, 20), (inbound.DocumentNumber, inbound.SupplierId.Value, inbound.DepositId, inbound.TransactionTypeId));
            Assert.Equal(new[] { ("L77", 150m), ("L78", 50m) }, inbound.ProductTransactionRows.OrderBy(x => x.RowNumber).Select(x => (x.SupplierLot, x.MainQuantity)));
        }
    }
}
