/*
 * Sets up outbound delivery notes and exercises the RalviVex mail export. OutboundNotes.Seeded
 * writes the outbound treatment, transaction state and finished-good ids, the module's connection
 * and customer settings and the Data rows, and creates the attachment folder. Synced lists the
 * sync rows a job leaves, and the Ftp helpers create, read, list and delete files in per-call
 * folders of a local FTP server, all with one shared login. The test seeds through Seeded, adds
 * mail settings and runs the job twice, then opens the one mail's attachment as a spreadsheet and
 * checks its cells and the sync row.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>The delivery notes the outbound exports choose from, and the FTP server of the test runs.</summary>
    internal static class OutboundNotes
    {
        /// <summary>Customer C01's note D1/26 (two rows, invoiced as F9) is the one to send; D2/26 is still being edited,
        /// NC1 is a credit note and D3/26 belongs to another customer.</summary>
        public const string Data = @"
INSERT INTO TransactionTypes (Code, TreatmentId, IsCreditNote) VALUES ('DDT', 30, 0), ('NC', 30, 1);
INSERT INTO MeasureUnits (Code) VALUES ('PZ');
INSERT INTO Materials (ProductTypeId) VALUES (50), (51);
INSERT INTO ProductGroups (Code, MaterialId) VALUES ('FG', 1), ('RAW', 2);
INSERT INTO Products (Code, Description1, ProductGroupId, MainMeasureUnitId) VALUES ('P1', 'Box 30x20', 1, 1), ('P2', 'Sheet', 2, 1);
INSERT INTO Customers (Code, Name1, ConaiCeiling) VALUES ('C01', 'Acme', 50), ('C02', 'Other', NULL);
INSERT INTO ProductCustomerReferences (ProductId, CustomerId, Reference) VALUES (1, 1, 'ACME-BOX');
INSERT INTO Orders (CreatedAt, CustomerId, DocumentNumber, Date) VALUES ('2026-03-01 00:00:00', 1, 'OV12', '2026-03-01 00:00:00');
INSERT INTO SalesOrderRows (SalesOrderId, ProductId, RowNumber, ShippingDate, CustomerReference, CustomerReferenceDate, CustomerReferenceRow)
    VALUES (1, 1, 4, '2026-03-05 00:00:00', 'PO-77', '2026-02-20 00:00:00', 7);
INSERT INTO Deliveries (SalesOrderRowId, ShippingDate) VALUES (1, '2026-03-06 00:00:00');
INSERT INTO ProductTransactions (TransactionTypeId, CustomerId, StateId, DocumentNumber, DocumentDate, InvoiceNumber, InvoiceDate) VALUES
    (1, 1, 41, 'D1/26', '2026-03-06 00:00:00', 'F9', '2026-03-31 00:00:00'), (1, 1, 40, 'D2/26', '2026-03-06 00:00:00', NULL, NULL),
    (2, 1, 41, 'NC1', '2026-03-06 00:00:00', NULL, NULL), (1, 2, 41, 'D3/26', '2026-03-06 00:00:00', NULL, NULL);
INSERT INTO ProductTransactionRows (ProductTransactionId, ProductId, RowNumber, MainQuantity, MainMeasureUnitId, Description1, Description2, UdcNumber,
    ValuePerUnit, Discount1, DeliveryId, InvoiceQuantity, InvoiceValuePerUnit, ConaiWeight, ConaiId) VALUES
    (1, 1, 1, 1500, 1, 'Box 30x20', 'brown', 3, 0.125, 5, 1, 1500, 0.125, 250, 2), (1, 2, 2, 20, 1, 'Sheet', NULL, 1, 1.5, NULL, NULL, 20, 1.5, 1000, 2),
    (2, 1, 1, 10, 1, 'x', NULL, 1, 1, NULL, NULL, 10, 1, 1, 2), (3, 1, 1, 10, 1, 'x', NULL, 1, 1, NULL, NULL, 10, 1, 1, 2),
    (4, 1, 1, 10, 1, 'x', NULL, 1, 1, NULL, NULL, 10, 1, 1, 2);
INSERT INTO ConaiCodificationPrices (ConaiCodificationId, Date, Price) VALUES (2, '2025-01-01 00:00:00', 20), (2, '2026-01-01 00:00:00', 35.5);";

        /// <summary>
        /// The module name only builds the setting keys, so one seed serves any outbound module;
        /// ids 30, 40, 41 and 50 are the ones the Data rows use for the treatment, the states and
        /// the FG group's material.
        /// </summary>
        public static TestDatabase Seeded(string module, string folder) {
            var db = new TestDatabase();
            db.Setting("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound", 30);
            db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Editing", 40);
            db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Accounted", 41);
            db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:FinishedGood", 50);
            db.Setting($"CyroNor.{module}.IsConnected", true);
            db.Setting($"CyroNor.{module}.CustomerCode", "C01");
            db.Sql(Data);
            // CreateDirectory also succeeds when the folder already exists.
            Directory.CreateDirectory(folder);
            return db;
        }

        public static string[] Synced(TestDatabase db) {
            using var context = db.Context();
            // Each entry reads as the transaction id, a space and the sync type.
            return context.ProductTransactionSyncs.Select(x => x.ProductTransactionId + " " + x.Type).ToArray();
        }

        private static readonly NetworkCredential Login = new NetworkCredential("cyronor", "cyronor");

        /// <summary>A new folder on the FTP server; the value is what the Server setting takes.</summary>
        public static string FtpFolder() {
            // The N format gives 32 hex digits with no hyphens, a fresh path segment for each
            // call.
            string server = $"127.0.0.1/{Guid.NewGuid():N}";
#pragma warning disable SYSLIB0014
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{server}");
#pragma warning restore SYSLIB0014
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            request.Credentials = Login;
            // GetResponse sends the request; an FTP error status throws a WebException, and
            // disposing closes the response.
            request.GetResponse().Dispose();
            return server;
        }

        public static string FtpRead(string server, string name) {
#pragma warning disable SYSLIB0014
            using var client = new WebClient { Credentials = Login };
#pragma warning restore SYSLIB0014
            return client.DownloadString($"ftp://{server}/{name}");
        }

        public static void FtpDelete(string server, string name) {
#pragma warning disable SYSLIB0014
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{server}/{name}");
#pragma warning restore SYSLIB0014
            request.Method = WebRequestMethods.Ftp.DeleteFile;
            request.Credentials = Login;
            request.GetResponse().Dispose();
        }

        public static string[] FtpList(string server) {
#pragma warning disable SYSLIB0014
            var request = (FtpWebRequest)WebRequest.Create($"ftp://{server}/");
#pragma warning restore SYSLIB0014
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = Login;
            using var reader = new StreamReader(request.GetResponse().GetResponseStream());
            // Names come one per line; TrimEntries strips the carriage returns of CRLF endings and
            // RemoveEmptyEntries the trailing blank, so an empty folder gives an empty array.
            return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }
    }

    public class RalviVexTests
    {
        [DbFact]
        public void MailsOneSpreadsheetPerNoteOnceThenMarksItSent() {
            // Folder and subject are unique per run, so the mailbox lookup by subject sees only
            // this run's mail.
            string folder = Path.Combine(Path.GetTempPath(), $"ralvivex-{Guid.NewGuid():N}");
            string subject = $"RalviVex notes {Guid.NewGuid():N}";
            using var db = OutboundNotes.Seeded("RalviVex", folder);
            db.Setting("CyroNor.RalviVex.AttachmentPath", folder);
            // The recipients setting is split on ';' into the two To addresses checked below.
            foreach (var (name, value) in new[] { ("Sender", "erp@cyronor.test"), ("SMTP", "127.0.0.1"), ("Port", "2525"), ("IsSSLEnabled", "False"),
                ("Subject", subject), ("Body", "Delivery notes attached"), ("RalviVexRecipients", "a@ralvivex.test;b@ralvivex.test") })
                db.Setting("CyroNor.RalviVex.MailSettings." + name, value);

            // Two runs with a single mail expected below show that a note is sent only once.
            Assert.Equal(0, Start.Run("RalviVex.SendOutbounds").ExitCode);
            Assert.Equal(0, Start.Run("RalviVex.SendOutbounds").ExitCode);

            var mail = Mailbox.Single(subject);
            Assert.Equal(new[] { "a@ralvivex.test", "b@ralvivex.test" }, mail.To.Mailboxes.Select(x => x.Address));
            var attachment = (MimeKit.MimePart)Assert.Single(mail.Attachments);
            // The name is the note number with '/' turned into '_', then the note's document date
            // as year, month and day digits.
            Assert.Equal("D1_26-20260306.xlsx", attachment.FileName);
            var content = new MemoryStream();
            attachment.Content.DecodeTo(content);
            using (var sheet = SpreadsheetDocument.Open(content, false)) {
                // Text cells hold an index into the shared-string table and are looked up there;
                // other cells hold their value directly.
                var strings = sheet.WorkbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(x => x.InnerText).ToList();
                var rows = sheet.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>().Select(row => row.Elements<Cell>()
                    .Select(c => c.DataType?.Value == CellValues.SharedString ? strings[int.Parse(c.CellValue.Text)] : c.CellValue.Text).ToArray()).ToArray();
                Assert.Equal(new[] { "NUMERO DDT", "DATA DDT", "NUMERO ORDINE RALVIVEX", "POSIZIONE ORDINE", "CODICE ARTICOLO", "QUANTITA", "LOTTO" }, rows[0]);
                // The date column holds the OLE Automation serial of the note date, and customer
                // reference row 7 is padded to 007.
                Assert.Equal(new[] { "D1/26", new DateTime(2026, 3, 6).ToOADate().ToString(), "PO-77", "007", "ACME-BOX", "1500", "OV1205" }, rows[1]);
                // The comparison leaves out the date column; the P2 row, which has no delivery or
                // customer reference, carries only the note number and the quantity 20.
                Assert.Equal(new[] { "D1/26", "", "", "", "20", "" }, rows[2].Where((x, i) => i != 1).ToArray());
            }
            // Only D1/26, transaction 1, is marked as sent to RalviVex.
            Assert.Equal(new[] { "1 RalviVex" }, OutboundNotes.Synced(db));
            // The folder is deleted only when every assertion above has passed.
            Directory.Delete(folder, true);
        }
    }
}
