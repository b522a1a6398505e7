/*
 * Tests the two Melmetec uploads, delivery notes and invoices, over the notes seeded by
 * OutboundNotes. Setup takes the kind, DDTs or Invoices, and writes the folder and FTP settings
 * under CyroNor.Melmetec.<kind>. along with our own code. It returns the database, the FTP folder
 * and the local folder. Each test runs its job twice and expects a single uploaded file of
 * semicolon-separated lines and a single sync record.
 */
using System;
using System.IO;
using Xunit;

namespace CyroNor.Tests
{
    public class MelmetecTests
    {
        private static (TestDatabase Db, string Server, string Folder) Setup(string kind) {
            string folder = Path.Combine(Path.GetTempPath(), $"melmetec-{Guid.NewGuid():N}"), server = OutboundNotes.FtpFolder();
            var db = OutboundNotes.Seeded("Melmetec", folder);
            db.Setting("CyroNor.Melmetec.OurCode", "ZEN01");
            db.Setting($"CyroNor.Melmetec.{kind}.AttachmentPath", folder);
            db.Setting($"CyroNor.Melmetec.{kind}.FTP.User", "cyronor");
            db.Setting($"CyroNor.Melmetec.{kind}.FTP.Password", "cyronor");
            db.Setting($"CyroNor.Melmetec.{kind}.FTP.Server", server);
            return (db, server, folder);
        }

        /// <summary>
        /// Splits on the platform's newline and drops empty entries, such as the one after the
        /// final line.
        /// </summary>
        private static string[] Lines(string text) => text.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [DbFact]
        public void UploadsADeliveryNoteFileOnceWithTheFirstCustomerReferenceFound() {
            var (db, server, folder) = Setup("DDTs");
            // The database is disposed at the end of this block, before the local folder is
            // deleted.
            using (db) {
                Assert.Equal(0, Start.Run("Melmetec.SendOutbounds").ExitCode);
                Assert.Equal(0, Start.Run("Melmetec.SendOutbounds").ExitCode);

                // The delivery carries no reference, so the sales order row's is taken.
                Assert.Equal(new[] {
                    "\"PO-77\";2026-02-20;07;\"ZEN01\";\"D1/26\";2026-03-06;1;\"ACME-BOX\";\"Box 30x20\";\"CT\";1500;0.1250;5;2026-03-06;\"NI08\"",
                    "\"\";;;\"ZEN01\";\"D1/26\";2026-03-06;2;\"\";\"Sheet\";\"CT\";20;1.5000;0;;\"NI08\"",
                }, Lines(OutboundNotes.FtpRead(server, "20260306-D1_26-01.csv")));
                // A single record shows the second run sent the note no more.
                Assert.Equal(new[] { "1 MelmetecDDTs" }, OutboundNotes.Synced(db));
            }
            Directory.Delete(folder, true);
        }

        [DbFact]
        public void UploadsAnInvoiceFileOnceEndingWithTheConaiLine() {
            var (db, server, folder) = Setup("Invoices");
            using (db) {
                Assert.Equal(0, Start.Run("Melmetec.SendInvoices").ExitCode);
                // Deleting the uploaded file before the second run makes any new upload show up in
                // the list.
                OutboundNotes.FtpDelete(server, "20260331-F9-01.csv");
                Assert.Equal(0, Start.Run("Melmetec.SendInvoices").ExitCode);

                Assert.Empty(OutboundNotes.FtpList(server));
                // The file is read from the local attachment folder, where the job also leaves it.
                var lines = Lines(File.ReadAllText(Path.Combine(folder, "20260331-F9-01.csv")));
                // Two note rows and the CONAI line: 250 × 1500 + 1000 × 20 = 395,000, which over
                // 1,000,000 is 0.395 t, and half of that is the 0.1975 on the CONAI line, priced
                // at 35.5000.
                Assert.Equal(3, lines.Length);
                Assert.Equal("\"PO-77\";2026-02-20;07;\"D1/26\";2026-03-06;1;\"F9\";2026-03-31;1;\"ACME-BOX\";\"Box 30x20\";\"CT\";1500;0.1250;5;\"NI08\"", lines[0]);
                // (250 x 1500 + 1000 x 20) / 1,000,000 t at the customer's 50%, priced at the latest CONAI price.
                Assert.Equal("\"CONAIZENNERIA\";\"CONAIZENNERIA\";\"CONAIZENNERIA\";\"CONAIZENNERIA\";2026-03-31;3;\"F9\";2026-03-31;3;\"CONAIZENNERIA\";\"CONAIZENNERIA\";\"TO\";0.1975;35.5000;0;\"NI08\"", lines[2]);
                Assert.Equal(new[] { "1 MelmetecInvoices" }, OutboundNotes.Synced(db));
            }
            Directory.Delete(folder, true);
        }
    }
}
