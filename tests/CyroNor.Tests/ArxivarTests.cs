/*
 * Runs the Arxivar jobs against a database seeded with one outbound and one inbound transaction,
 * then checks what the ArxivarService of a StandIn received. Database points the server address
 * setting at the StandIn's BaseUrl, so the job's requests land there, and maps treatment ids 1 and
 * 2 to inbound and outbound. Field then reads one named value out of a received profile's fields
 * array. The single-document test checks the login body, the mask and the attached file, and the
 * batch test checks that two documents share one login.
 */
using System.IO;
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class ArxivarTests
    {
        /// <summary>
        /// Transaction 1 has a customer and an outbound type (treatment 2), and transaction 2 has a
        /// supplier and an inbound type (treatment 1), so the batch test covers both directions.
        /// </summary>
        private static TestDatabase Database(StandIn standIn) {
            var db = new TestDatabase();
            db.Setting("CyroNor.Arxivar.IsConnected", "1");
            db.Setting("CyroNor.Arxivar.ServerAddress", standIn.BaseUrl + "/arxivar");
            db.Setting("CyroNor.Arxivar.Username", "archivio");
            db.Setting("CyroNor.Arxivar.Password", "segreta");
            db.Setting("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Inbound", "1");
            db.Setting("Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound", "2");
            db.Sql("INSERT INTO Provinces (Id, Name) VALUES (1, 'Milano');" +
                "INSERT INTO Cities (Id, Name, ProvinceId) VALUES (1, 'Milano', 1);" +
                "INSERT INTO Customers (Id, Code, Name1, CityId) VALUES (1, 'C001', 'Cartiera Rossi', 1);" +
                "INSERT INTO Suppliers (Id, Code, Name1) VALUES (1, 'F001', 'Cartiere Verdi');" +
                "INSERT INTO Deposits (Id, Code) VALUES (1, 'D1');" +
                "INSERT INTO TransactionTypes (Id, Code, Description, TreatmentId) VALUES (1, 'DDT', 'Vendita', 2), (2, 'ENT', 'Entrata', 1);" +
                "INSERT INTO ProductTransactions (Id, DepositId, DocumentDate, DocumentNumber, TransactionTypeId, CustomerId, TransportDateTime) VALUES (1, 1, '2026-12-10', 'DDT-100', 1, 1, '2026-12-10 14:30:00');" +
                "INSERT INTO ProductTransactions (Id, DepositId, DocumentDate, DocumentNumber, TransactionTypeId, SupplierId) VALUES (2, 1, '2026-12-11', 'ENT-7', 2, 1)");
            return db;
        }

        /// <summary>
        /// Takes the first entry of the body's fields array whose name matches and returns its
        /// value as text, or null when the value is null; with no matching entry First throws,
        /// which fails the test.
        /// </summary>
        private static string Field(ArxivarService.Profile profile, string name) =>
            profile.Body["fields"].AsArray().First(x => (string)x["name"] == name)["value"]?.ToString();

        [DbFact]
        public void SendDocumentFilesTheProfileWithThePdf() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);
            // The file goes to the temp folder so the job can read it, and its name and text must
            // come back unchanged in the received profile.
            string pdf = Path.Combine(Path.GetTempPath(), "arxivar-ddt-100.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 test");

            Assert.Equal(0, Start.Run("Arxivar.SendDocument", "1", pdf).ExitCode);

            var arxivar = standIn.Service<ArxivarService>();
            // Exactly one login must have been sent, and its body is compared as JSON text, so key
            // order matters as well as the values.
            Assert.Equal("{\"username\":\"archivio\",\"password\":\"segreta\",\"clientId\":\"YOUR_CLIENT_ID\",\"clientSecret\":\"YOUR_CLIENT_SECRET\"}", arxivar.Logins.Single().ToJsonString());
            var profile = Assert.Single(arxivar.Profiles);
            Assert.Equal("6309f778e3834b7ebcc2d06fa511b6c1", profile.MaskId);
            Assert.Equal(("arxivar-ddt-100.pdf", "%PDF-1.4 test"), (profile.Files.Single().Name, System.Text.Encoding.ASCII.GetString(profile.Files.Single().Content)));
            // Transaction 1's transport time 14:30 shows up as 14.30 in NUMERIC14_3, and Origine 0
            // goes with the outbound customer document.
            Assert.Equal(new[] { "C001", "Cartiera Rossi", "Milano", "DDT-100", "14.30", "0" },
                new[] { "TESTO9_3", "TESTO12_3", "TESTO15_3", "ProtocolloInterno", "NUMERIC14_3", "Origine" }.Select(x => Field(profile, x)));
        }

        [DbFact]
        public void SendDocumentsFilesEachWithoutPdfAfterOneLogin() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn);

            // Both ids go in one comma-separated argument, and no file path follows them.
            Assert.Equal(0, Start.Run("Arxivar.SendDocuments", "1,2").ExitCode);

            var arxivar = standIn.Service<ArxivarService>();
            // One login for two profiles shows the two documents are sent under the same login.
            Assert.Single(arxivar.Logins);
            // Every profile of the batch uses the same mask, which differs from the mask of the
            // single-document run.
            Assert.All(arxivar.Profiles, x => Assert.Equal("ac733616cddc4be084024fa8e4e7365a", x.MaskId));
            // The holder is the customer, else the supplier; an outbound with a customer leaves, an inbound with a supplier enters.
            Assert.Equal(new[] { ("C001", "0"), ("F001", "1") }, arxivar.Profiles.Select(x => (Field(x, "TESTO9_3"), Field(x, "Origine"))));
        }
    }
}
