/*
 * Runs the Drarotix jobs end to end through Start.Run and checks what they leave on an SFTP server
 * and in the test database. SftpDrop connects one SftpClient, wipes and rebuilds a remote folder
 * tree under a root, makes a local attachment folder, and removes both when disposed. Its Data SQL
 * seeds one boxed product ordered by a customer, a trip row from deposit 1, two pallets and
 * transfer TRF1. Each test opens a TestDatabase and calls Setup, which needs the drop to exist
 * first because its local folder becomes a setting. The test then runs one job and reads back the
 * uploaded files or the saved rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Renci.SshNet;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>The SFTP server of the test runs (user cyronor, paths under its home) and a local attachment folder.</summary>
    internal sealed class SftpDrop : IDisposable
    {
        /// <summary>
        /// One connection serves setup, the reads of the assertions and the cleanup, so it stays
        /// open from the constructor until Dispose.
        /// </summary>
        public readonly SftpClient Client = new SftpClient("127.0.0.1", 22, "cyronor", "cyronor");
        /// <summary>
        /// A Guid in N format (32 hex digits, no dashes) makes the folder name unique per instance,
        /// so tests running side by side never share attachments.
        /// </summary>
        public readonly string Local = Path.Combine(Path.GetTempPath(), $"cyronor-{Guid.NewGuid():N}");

        /// <summary>The SHA-256 fingerprint of the server's host key (the Ed25519 one it shows), as ssh-keygen -l prints it.</summary>
        public static string HostKey => "SHA256:" + Convert.ToBase64String(SHA256.HashData(Convert.FromBase64String(File.ReadAllText("/etc/ssh/ssh_host_ed25519_key.pub").Split(' ')[1]))).TrimEnd('=');
        /// <summary>
        /// Kept so Dispose removes exactly the tree the constructor cleared and rebuilt.
        /// </summary>
        private readonly string _root;

        /// <summary>Clears the remote root, then makes the remote and local folders.</summary>
        public SftpDrop(string root, string[] remoteFolders, params string[] localFolders) {
            _root = root;
            // The client must be connected before Remove and the Exists and CreateDirectory calls
            // below.
            Client.Connect();
            // Leftovers of an earlier run are deleted first, so Files later lists only what the
            // job under test wrote.
            Remove(root);
            // Each remote folder is built one segment at a time, parents before children. For root
            // public/SDV and folder DRAROTIX_VR/OUT/ORF this checks public, then public/SDV, then
            // DRAROTIX_VR, OUT and ORF beneath it, creating only the missing ones. An empty folder
            // name adds an empty last part, so the last path checked is the root with a trailing
            // slash.
            foreach (var folder in remoteFolders) {
                string path = "";
                foreach (var part in $"{root}/{folder}".Split('/')) {
                    path = path == "" ? part : $"{path}/{part}";
                    if (!Client.Exists(path)) Client.CreateDirectory(path);
                }
            }
            // DefaultIfEmpty("") still creates Local itself when no local folders are given, since
            // combining Local with an empty name yields Local.
            foreach (var folder in localFolders.DefaultIfEmpty("")) Directory.CreateDirectory(Path.Combine(Local, folder));
        }

        /// <summary>
        /// Only regular files count, so a subfolder such as PARSED leaves its parent looking empty.
        /// Names are sorted, so array assertions don't depend on the server's listing order.
        /// </summary>
        public string[] Files(string folder) => Client.ListDirectory(folder).Where(x => x.IsRegularFile).Select(x => x.Name).OrderBy(x => x).ToArray();

        /// <summary>
        /// Concatenates every file of the folder in name order. An empty folder gives an empty
        /// string.
        /// </summary>
        public string Read(string folder) => string.Concat(Files(folder).Select(x => Client.ReadAllText($"{folder}/{x}")));

        /// <summary>
        /// Deletes a remote tree depth first. Files and subfolders go before the folder that holds
        /// them.
        /// </summary>
        private void Remove(string path) {
            // A missing path is a no-op, which covers the first run and a root that was never
            // created.
            if (!Client.Exists(path)) return;
            // The . and .. entries are skipped; recursing into them would revisit the folder
            // itself or its parent.
            foreach (var entry in Client.ListDirectory(path).Where(x => x.Name != "." && x.Name != "..")) {
                if (entry.IsDirectory) Remove(entry.FullName);
                else Client.DeleteFile(entry.FullName);
            }
            Client.DeleteDirectory(path);
        }

        public void Dispose() {
            // Runs while the client is still connected. Disposing the client comes only after the
            // remote cleanup.
            Remove(_root);
            Client.Dispose();
            // Deletes the local attachment folder with everything the job wrote into it.
            Directory.Delete(Local, true);
        }

        /// <summary>A finished box (400 x 300 mm, 500 g/m², counted in pieces, 'MQ' as alternative unit) ordered by a
        /// customer at 0.50 per square meter, planned on trip TR1 from the outside warehouse (deposit 1) in a trip row of
        /// 200 pieces on 2 pallets; transfer TRF1 of those two pallets to that deposit.</summary>
        public const string Data = @"
INSERT INTO MeasureUnits (Id, Code, ExternalCode, Type) VALUES (1, 'PZ', 'NR', 0), (2, 'KG', 'KG', 7), (3, 'MQ', 'M2', 4);
INSERT INTO ComboBoxItems (Id, Name) VALUES (1, 'Prodotto Finito');
INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 1);
INSERT INTO ProductGroups (Id, Code, MaterialId) VALUES (1, 'SC', 1);
INSERT INTO Products (Id, Code, Description1, ProductGroupId, MainMeasureUnitId, AlternativeMeasureUnitId, Dimension1, Dimension2, Grammage)
    VALUES (1, 'BOX1', 'Scatola', 1, 1, 3, 400, 300, 500);
INSERT INTO Customers (Id, Code, Name1, CurrencyId, PaymentMethodId) VALUES (1, 'C1', 'Cliente Uno', 1, 7);
INSERT INTO Destinations (Id, Code, Name1, Address) VALUES (1, 'DST1', 'Cliente Uno Sede', 'Via Roma 1');
INSERT INTO CustomerDestinations (CustomerId, DestinationId) VALUES (1, 1);
INSERT INTO Orders (Id, DocumentNumber, CustomerId, CreatedAt, Date) VALUES (1, 'SO100', 1, '2026-03-01', '2026-03-01'), (2, 'PO200', 1, '2026-03-01', '2026-03-01');
INSERT INTO SalesOrderRows (Id, SalesOrderId, ProductId, RowNumber, Price, MeasureUnitId, ShippingDate) VALUES (1, 1, 1, 0, 0.5, 3, '2026-03-02');
INSERT INTO ProductionOrderRows (Id, ProductId, RowNumber, ProductionOrderId, ProductionDate) VALUES (1, 1, 0, 2, '2026-03-01');
INSERT INTO Deliveries (Id, SalesOrderRowId, ShippingDate) VALUES (1, 1, '2026-03-02');
INSERT INTO Deposits (Id, Code, Description) VALUES (1, 'MAG1', 'Magazzino esterno'), (2, 'SEDE', 'Sede');
INSERT INTO Tables (Id, Name) VALUES (1, 'Deposits');
INSERT INTO AdditionalFieldDefinitions (Id, Name, TableId) VALUES (1, 'IDDELMA', 1), (2, 'IDEvrarex', 1);
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value) VALUES (1, 1, '01'), (2, 1, 'E1');
INSERT INTO Trips (Id, DocumentNumber, TransportDateTime) VALUES (1, 'TR1', '2026-03-02 08:00:00');
INSERT INTO TripRows (Id, TripId, DeliveryId, DepositId, DestinationId, ShippingQuantity, UdcNumber) VALUES (1, 1, 1, 1, 1, 200, 2);
INSERT INTO Pallets (Id, Sscc, ProductId, ProductionOrderRowId, Quantity) VALUES (1, '380000000000000011', 1, 1, 100), (2, '380000000000000022', 1, 1, 100);
INSERT INTO TransactionTypes (Id, Code, AccountTypeId) VALUES (5, 'TRF', NULL), (10, 'DDT', 50);
INSERT INTO ProductTransactions (Id, TransactionTypeId, DepositId, HolderDepositId, DocumentNumber, DocumentDate) VALUES (1, 5, 2, 1, 'TRF1', '2026-03-02');
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, ProductId, MainMeasureUnitId, Dimension1, Dimension2, Grammage, RowNumber, MainQuantity)
    VALUES (1, 1, 1, 1, 400, 300, 500, 1, 200);
INSERT INTO ProductTransactionRowPallets (ProductTransactionRowId, PalletId, Quantity) VALUES (1, 1, 100), (1, 2, 100);";
    }

    public class DrarotixTests
    {
        /// <summary>
        /// Article files go to Root/ART, while order files and shipment confirmations live under
        /// the Deposit folder.
        /// </summary>
        private const string Root = "public/SDV";
        private const string Deposit = Root + "/DRAROTIX_VR";

        private static SftpDrop Setup(TestDatabase db) {
            // Creating DRAROTIX_VR/IN/DDT/PARSED also creates IN/DDT, where the shipment tests
            // upload their files.
            var drop = new SftpDrop(Root, new[] { "ART", "DRAROTIX_VR/OUT/ORF", "DRAROTIX_VR/OUT/ORC", "DRAROTIX_VR/IN/DDT/PARSED" }, "SLO20OF", "Article", "SLO20OC", "SLO20OCC");
            // This code opens every line of the expected files after the record type, such as
            // BGM;SLO20OF;100000;100000.
            db.Setting("CyroNor.Drarotix.CustomerCode", "100000");
            db.Setting("CyroNor.Drarotix.AttachmentPath", drop.Local);
            db.Setting("CyroNor.Drarotix.IsConnected", "true");
            db.Setting("CyroNor.Drarotix.FTP.Server", "127.0.0.1");
            // The fingerprint of the real server is given here, so the job's host key check
            // passes.
            db.Setting("CyroNor.Drarotix.FTP.HostKey", SftpDrop.HostKey);
            db.Setting("CyroNor.Drarotix.FTP.User", "cyronor");
            db.Setting("CyroNor.Drarotix.FTP.Password", "cyronor");
            // The value 50 equals the AccountTypeId of transaction type DDT (id 10) in Data, the
            // type the shipment tests look up.
            db.Setting("Advanced.ComboBoxItemsIds.TransactionTypeAccountTypes:Customer", 50);
            db.Sql(SftpDrop.Data);
            return drop;
        }

        /// <summary>A shipment confirmation of the outside warehouse: shipped (S) and not shipped (N) pallets of a lot.</summary>
        private static string Shipment(string lot) => $@"BGM;SLO20OCC;100000;100000
COCT;100000;ST;OC;TR1_DST1;20260303;;;01;;;;;;;;;;;;;
COCD;1;SCBOX1;;380000000000000011;;;{lot};;PZ;100.000;;;PZ;100.000;PZ;0;PZ;0;PZ;0;PZ;0;;;;;;S;;;;;
COCD;2;SCBOX1;;380000000000000022;;;{lot};;PZ;100.000;;;PZ;100.000;PZ;0;PZ;0;PZ;0;PZ;0;;;;;;S;;;;;
COCD;3;SCBOX1;;380000000000000033;;;{lot};;PZ;100.000;;;PZ;100.000;PZ;0;PZ;0;PZ;0;PZ;0;;;;;;N;;;;;
END
";

        [DbFact]
        public void TransferSendsTheArticlesAndTheOrderFileWithThePalletsGrossWeight() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            // Transfer 1 is TRF1 of Data. Exit code 0 is the job's success.
            Assert.Equal(0, Start.Run("Drarotix.SendTransfer", "1").ExitCode);

            // The expected article code SCBOX1 is the product group code SC followed by the
            // product code BOX1.
            Assert.Equal("Cd Cliente;Cd Articolo;Descrizione;Categoria Articolo;Um Base;Um Stoccaggio\r\n100000;SCBOX1;Scatola;SADAFIN;PL;PZ\r\n", drop.Read(Root + "/ART"));
            // 100 pieces of 0.12 m² at 500 g/m² weigh 6 kg.
            Assert.Equal("BGM;SLO20OF;100000;100000\r\nOFT;100000;ST;;OF;TRF1;20260302;;;;;;01;;;;;;;;\r\n" +
                "OFD;1;SCBOX1;;380000000000000011;;;PO200.01;;;;PL;1;100.000;6.000;;;;;;;;\r\n" +
                "OFD;1;SCBOX1;;380000000000000022;;;PO200.01;;;;PL;1;100.000;6.000;;;;;;;;\r\nEND", drop.Read(Deposit + "/OUT/ORF"));
        }

        /// <summary>
        /// The expected OFD lines above carry lot PO200.01, the production order number with its
        /// row; RowNumber 0 shows as 01. The 01 in the OFT header matches the IDDELMA additional
        /// field of deposit 1.
        /// </summary>
        [DbFact]
        public void TripPlanningSendsTheOrderOfTheWarehouseRows() {
            using var db = new TestDatabase();
            using var drop = Setup(db);

            Assert.Equal(0, Start.Run("Drarotix.SendTripPlanning", "1").ExitCode);

            var lines = drop.Read(Deposit + "/OUT/ORC").Split("\r\n");
            // TR1_DST1 joins the trip number and the destination code. The date field comes from
            // the trip's transport time.
            Assert.Equal("OCT;100000;ST;OC;TR1_DST1;20260302;;;01;;;;;;;", lines[1]);
            Assert.StartsWith("OCDM;DST1;Cliente Uno Sede;;Via Roma 1;", lines[2]);
            // The trip row appears with lot SO100.01 of its sales order row, 2 pallets (its
            // UdcNumber) and 200 pieces.
            Assert.Equal("OCD;0;SCBOX1;;;;;SO100.01;;PL;2;200.000;;;;;;;;;N", lines[3]);
        }

        [DbFact]
        public void ShipmentBecomesASavedOutboundOfTheShippedPalletsAndItsFileMovesToParsed() {
            using var db = new TestDatabase();
            using var drop = Setup(db);
            // The shipment has two pallets marked S and a third marked N. The SSCC of the third
            // matches no pallet in Data.
            drop.Client.WriteAllText(Deposit + "/IN/DDT/DDT1.csv", Shipment("SO100.01"));

            var run = Start.Run("Drarotix.GetShipments", "10");

            Assert.Equal(0, run.ExitCode);
            // IN/DDT counts as empty even though PARSED sits inside it, because Files ignores
            // folders.
            Assert.Empty(drop.Files(Deposit + "/IN/DDT"));
            Assert.Equal(new[] { "DDT1.csv" }, drop.Files(Deposit + "/IN/DDT/PARSED"));
            using var context = db.Context();
            var outbound = context.ProductTransactions.Single(x => x.TransactionTypeId == 10);
            // Customer, destination, deposit, trip, currency and payment method all come from
            // Data. The document date is the one in the COCT line, not the trip date.
            Assert.Equal((1, 1, 1, 1, 1, new DateTime(2026, 3, 3), 7), (outbound.CustomerId.Value, outbound.DestinationId.Value, outbound.DepositId, outbound.TripId.Value, outbound.CurrencyId.Value, outbound.DocumentDate, outbound.PaymentMethodId.Value));
            // The two shipped pallets (200 pieces = 24 m²), invoiced at 0.50 per m²: 0.06 a piece.
            var row = outbound.ProductTransactionRows.Single();
            // UdcNumber 2 counts the shipped pallets. Invoice unit 3 is MQ, the unit of the sales
            // order row.
            Assert.Equal((1, 200m, 24m, 24m, 0.5m, 0.06m, 2, 3), (row.DeliveryId.Value, row.MainQuantity, row.AlternativeQuantity, row.InvoiceQuantity.Value, row.InvoiceValuePerUnit.Value, row.ValuePerUnit.Value, row.UdcNumber, row.InvoiceMeasureUnitId.Value));
            Assert.Equal(new[] { 1, 2 }, row.ProductTransactionRowPallets.Select(x => x.PalletId.Value).OrderBy(x => x));
            // Data has only the two pallets, so this checks both are marked downloaded and tied to
            // the new outbound row.
            Assert.All(context.Pallets.ToList(), x => Assert.True(x.HasBeenDownloaded && x.OutboundProductTransactionRowId == row.Id));
            var tripRow = context.TripRows.Single();
            // The trip row is flagged as third party and gets the shipped pallets attached.
            Assert.True(tripRow.IsThirdParty);
            Assert.Equal(new[] { 1, 2 }, tripRow.TripRowPallets.Select(x => x.PalletId).OrderBy(x => x));
        }

        [DbFact]
        public void ShipmentLotOfAnUnknownTripRowIsSkippedAndTheOtherLotsAreImported() {
            using var db = new TestDatabase();
            using var drop = Setup(db);
            // The extra line has lot SO999.01, which names no sales order row in Data. The rest of
            // the shipment is the same as above.
            drop.Client.WriteAllText(Deposit + "/IN/DDT/DDT2.csv", Shipment("SO100.01").Replace("END", "COCD;4;SCBOX1;;380000000000000044;;;SO999.01;;PZ;100.000;;;PZ;100.000;PZ;0;PZ;0;PZ;0;PZ;0;;;;;;S;;;;;\nEND"));

            // The unknown lot still lets the job end with code 0.
            Assert.Equal(0, Start.Run("Drarotix.GetShipments", "10").ExitCode);

            Assert.Equal(new[] { "DDT2.csv" }, drop.Files(Deposit + "/IN/DDT/PARSED"));
            using var context = db.Context();
            var row = context.ProductTransactions.Single(x => x.TransactionTypeId == 10).ProductTransactionRows.Single();
            // Only the two pallets of the known lot are on the row; the extra SSCC has no pallet
            // row.
            Assert.Equal(new[] { 1, 2 }, row.ProductTransactionRowPallets.Select(x => x.PalletId.Value).OrderBy(x => x));
        }
    }
}
