/*
 * Exercises the DM7 jobs against a StandIn's DM7Service: finding an invoice by VAT number and
 * document number, filing an inbound transaction, replacing its file, and filing a purchase order
 * with related documents. Database seeds one supplier with a VAT number, one inbound transaction
 * and one purchase order. Write puts a file in the temp folder and returns its path for a job
 * argument. Each job prints an id on standard output, which the tests pass on to the next job.
 */
using System.IO;
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class DM7Tests
    {
        private static TestDatabase Database(StandIn standIn) {
            var db = new TestDatabase();
            db.Setting("CyroNor.DM7.IsConnected", "1");
            db.Setting("CyroNor.DM7.Domain", standIn.BaseUrl + "/dm7");
            db.Setting("CyroNor.DM7.Username", "dm7user");
            db.Setting("CyroNor.DM7.Password", "dm7pw");
            db.Sql("INSERT INTO Suppliers (Id, Name1, VatNumber) VALUES (1, 'Cartiere Verdi', 'IT01234567890');" +
                "INSERT INTO ProductTransactions (Id, DepositId, DocumentDate, DocumentNumber, TransactionTypeId, SupplierId) VALUES (2, 1, '2026-12-11', 'ENT-7', 1, 1);" +
                "INSERT INTO PurchaseOrders (Id, DepositId, DocumentDate, DocumentNumber, SupplierId) VALUES (1, 1, '2026-12-01', 'OA-55', 1)");
            return db;
        }

        private static string Write(string name, string text) {
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, text);
            return path;
        }

        [DbFact]
        public void InboundIsFiledWithTheInvoiceFoundAndThenUpdated() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);
            var dm7 = standIn.Service<DM7Service>();
            // The invoice is put in the service beforehand, so the lookup has something to find,
            // and its id is later passed as the related document.
            string invoiceId = dm7.Put(new DM7Service.Document { DocumentTypeId = "58c80d5c5069943ae03d03f3", Number = "FT 2026/0815", Vat = "IT01234567890" });

            // The lookup gets the VAT number without its IT prefix and only the trailing 0815, yet
            // must match the stored invoice.
            var found = Start.Run("DM7.GetInvoiceId", "01234567890", "0815");
            var sent = Start.Run("DM7.SendInbound", "2", Write("dm7-ent-7.pdf", "receipt"), invoiceId);
            // UpdateDocument takes the id printed by SendInbound and must print the same id, so
            // the same document is updated.
            var updated = Start.Run("DM7.UpdateDocument", sent.Output.Trim(), Write("dm7-ent-7-signed.pdf", "signed receipt"), invoiceId);

            Assert.Equal(invoiceId, found.Output.Trim());
            Assert.Equal(sent.Output, updated.Output);
            var inbound = dm7.Documents.Single(x => x.Id == sent.Output.Trim());
            // The inbound document carries the transaction's number and date and the supplier's
            // VAT number and name, while its file is the signed one from the update.
            Assert.Equal(("6239e7b9dc4a1a53820f009b", "ENT-7", "2026-12-11", "IT01234567890", "Cartiere Verdi"), (inbound.DocumentTypeId, inbound.Number, inbound.Date, inbound.Vat, inbound.Name));
            Assert.Equal(("dm7-ent-7-signed.pdf", "signed receipt"), (inbound.FileName, System.Text.Encoding.ASCII.GetString(inbound.File)));
            Assert.Equal(new[] { invoiceId }, inbound.Relateds);
            // A number that matches no invoice ends with exit code 1.
            Assert.Equal(1, Start.Run("DM7.GetInvoiceId", "01234567890", "9999").ExitCode);
        }

        [DbFact]
        public void PurchaseOrderIsFiledWithItsRelateds() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);

            // The related ids go in one comma-separated argument and must come back split, in the
            // same order.
            var result = Start.Run("DM7.SendPurchaseOrder", "1", Write("dm7-oa-55.pdf", "order"), "a1,b2");

            Assert.Equal(0, result.ExitCode);
            var order = standIn.Service<DM7Service>().Documents.Single();
            Assert.Equal((result.Output.Trim(), "6239e84e78a6e551fd0abfcf", "OA-55", "order"), (order.Id, order.DocumentTypeId, order.Number, System.Text.Encoding.ASCII.GetString(order.File)));
            Assert.Equal(new[] { "a1", "b2" }, order.Relateds);
        }
    }
}
