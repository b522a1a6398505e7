using System;
using System.IO;
using System.Linq;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class TallariaTests
    {
        /// <summary>
        /// The pdf argument is used twice: it is stored as the CyroNorions ImportCode, and it is
        /// the file written with the certificate content.
        /// </summary>
        private static TestDatabase Database(StandIn standIn, string pdf, string subject = "Certificado") {
            var db = new TestDatabase();
            foreach (var (name, value) in new[] {
                ("IsConnected", "1"), ("BaseURL", standIn.BaseUrl + "/tallaria"), ("Username", "firma"), ("Password", "clave"),
                ("DocumentType", "CERTIFICADO"), ("MailSubject", subject), ("MailMessage", "<p>Adjunto</p>"), ("CompanyFiscalCode", "80099999-1") })
                db.Setting("CyroNor.TALLARIA." + name, value);
            // These ids decide which address book detail counts as the customer's e-mail: the
            // detail needs address type 31 and document type 41.
            db.Setting("Advanced.ComboBoxItemsIds.AddressBookCustomerAddressTypes:Other", "31");
            db.Setting("Advanced.ComboBoxItemsIds.AddressBookDocumentTypes:Email", "41");
            db.Sql("INSERT INTO Customers (Id, Code, Email, VatNumber) VALUES (1, 'C001', 'acquisti@rossi.example', '80012345-6');" +
                "INSERT INTO ProductTransactions (Id, DepositId, DocumentDate, TransactionTypeId, CustomerId) VALUES (1, 1, '2026-12-10', 1, 1);" +
                "INSERT INTO CyroNorions (Id, CyroNorClass, TableRecordId, ImportCode) VALUES (1, 'TALLARIA#SendQualityDocument', 1, @pdf)", ("@pdf", pdf));
            File.WriteAllText(pdf, "%PDF-1.4 certificate");
            return db;
        }

        [DbFact]
        public void SendQualityDocumentMailsTheSignedPdfToTheAddressBookEmail() {
            // A new GUID in the subject lets Mailbox.Single find only this run's mail in a mailbox
            // that earlier runs also fill.
            string subject = $"Certificado {Guid.NewGuid():N}";
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn, Path.Combine(Path.GetTempPath(), "tallaria-cert-1.pdf"), subject);
            // Both details have document type 41, but only the first has address type 31, so the
            // second address must not be chosen.
            db.Sql("INSERT INTO AddressBooks (Id, CustomerId) VALUES (1, 1);" +
                "INSERT INTO AddressBookDetails (AddressBookId, AddressTypeId, DocumentTypeId, Value) VALUES (1, 31, 41, 'qualita@rossi.example'), (1, 32, 41, 'altro@rossi.example')");

            Assert.Equal(0, Start.Run("TALLARIA.SendQualityDocument", "1").ExitCode);

            // Assert.Single also fails if the job sent the document more than once.
            var document = Assert.Single(standIn.Service<TallariaService>().Documents);
            Assert.Equal("%PDF-1.4 certificate", System.Text.Encoding.ASCII.GetString(document.Pdf));
            // The file name is sent without its folder. The customer's VAT number and the
            // CompanyFiscalCode setting go in the two "ruc" fields, and the subject and document
            // type come from the settings.
            Assert.Equal(new[] { "tallaria-cert-1.pdf", "qualita@rossi.example", "80012345-6", "80099999-1", subject, "CERTIFICADO" },
                new[] { "nombreArchivo", "correoDestinatario", "rucCliente", "rucEmpresa", "asuntoCorreo", "tipoDocumento" }.Select(x => (string)document.Request[x]));
            // The service mails the PDF it was sent, through the SMTP server, into the mailbox.
            var mail = Mailbox.Single(subject);
            Assert.Equal("qualita@rossi.example", Assert.Single(mail.To.Mailboxes).Address);
            var attachment = (MimeKit.MimePart)Assert.Single(mail.Attachments);
            var content = new MemoryStream();
            // DecodeTo undoes the part's transfer encoding, so the bytes compared are the original
            // PDF text.
            attachment.Content.DecodeTo(content);
            Assert.Equal(("tallaria-cert-1.pdf", "%PDF-1.4 certificate"), (attachment.FileName, System.Text.Encoding.ASCII.GetString(content.ToArray())));
        }

        [DbFact]
        public void ExpiredTokenLogsInAgainAndResends() {
            using var standIn = StandIn.Start(0);
            using var db = Database(standIn, Path.Combine(Path.GetTempPath(), "tallaria-cert-2.pdf"));
            var tallaria = standIn.Service<TallariaService>();
            Assert.Equal(0, Start.Run("TALLARIA.SendQualityDocument", "1").ExitCode);
            tallaria.ExpireTokens();

            Assert.Equal(0, Start.Run("TALLARIA.SendQualityDocument", "1").ExitCode);

            // Two logins show that the second run logged in again after its token was rejected,
            // and the document was still sent, as the two recipients show.
            Assert.Equal(2, tallaria.Logins.Count);
            // Without an address book entry the customer's own e-mail is the recipient.
            Assert.Equal(new[] { "acquisti@rossi.example", "acquisti@rossi.example" }, tallaria.Documents.Select(x => (string)x.Request["correoDestinatario"]));
        }
    }
}
