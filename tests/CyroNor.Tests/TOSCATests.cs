/*
 * Tests that TOSCA.Send uploads a document's outgoing pallet movements as a semicolon-separated
 * file to a local SFTP drop. Settings give the connection and the location codes, and SQL seeds a
 * product and destination mapped to TOSCA codes plus one transaction with two movements. The
 * upload must refuse a server whose host key differs from the configured one, then succeed once
 * the key matches.
 */
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class TOSCATests
    {
        [DbFact]
        public void SendUploadsTheOutgoingPalletsOfTheDocument() {
            using var db = new TestDatabase();
            using var drop = new SftpDrop("tosca", new[] { "" });
            // Each key is prefixed with CyroNor.TOSCA.; the host key is the one the drop presents.
            foreach (var (key, value) in new[] { ("IsConnected", "1"), ("Location1_FENLELIO", "FEN01"), ("Location1_InvoiceCustomer", "ZEN01"), ("AttachmentPath", drop.Local),
                ("Ftp.Server", "127.0.0.1"), ("Ftp.HostKey", SftpDrop.HostKey), ("Ftp.User", "cyronor"), ("Ftp.Password", "cyronor"), ("Ftp.Path", "tosca") })
                db.Setting("CyroNor.TOSCA." + key, value);
            db.Sql(@"INSERT INTO Products (Id, Code) VALUES (2, 'EPAL');
INSERT INTO AdditionalFieldDefinitions (Id, Name) VALUES (3, 'TOSCA_Prodotto'), (4, 'TOSCA_Destino');
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value) VALUES (3, 2, 'EUR-PAL'), (4, 1, 'TOS-DST1');
INSERT INTO ProductTransactions (Id, TransactionTypeId, DepositId, DestinationId, DocumentNumber, DocumentDate) VALUES (3, 10, 2, 1, 'DDT7', '2026-03-04');
INSERT INTO PalletMovements (ProductId, ProductTransactionId, Quantity) VALUES (2, 3, 12), (2, 3, -4);");

            // A server showing another host key gets neither the login nor the file.
            db.Sql("UPDATE Settings SET Value = 'SHA256:another' WHERE Name = 'HostKey'");
            Assert.Equal(1, Start.Run("TOSCA.Send", "3").ExitCode);
            Assert.Empty(drop.Files("tosca"));
            // Restored through a parameter, since the key value is only known at run time.
            db.Sql("UPDATE Settings SET Value = @key WHERE Name = 'HostKey'", ("@key", SftpDrop.HostKey));
            Assert.Equal(0, Start.Run("TOSCA.Send", "3").ExitCode);

            // The file name starts with TOSCA_, the document date as yyyyMMdd and the document
            // number.
            Assert.StartsWith("TOSCA_20260304-DDT7-", drop.Files("tosca").Single());
            // Only the +12 movement is sent, as OUT; the -4 one does not appear. The date is
            // dd/MM/yyyy, and stripping \r lets the check pass with either line ending.
            Assert.Equal("Location_1;Location_2;Date;Direction;Reference;Item;Quantity\nFEN01;TOS-DST1;04/03/2026;OUT;DDT7;EUR-PAL;12\n", drop.Read("tosca").Replace("\r", ""));
        }
    }
}
