/*
 * Each test seeds a database through Seeded, runs program commands with Start.Run and checks their
 * printed output, the mails on the local SMTP and IMAP servers, the files written or the imported
 * rows. Commands run in sequence so a later one reads what an earlier one left: SendPurchaseOrder
 * then GetOrders, or SendDdt then GetInbounds and ImportInbound. The AI order and XML tests also
 * call program classes in process to inspect the returned objects. The Mongo connection string is
 * changed by reflection and restored in finally blocks.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using CyroNor.Components;
using CyroNor.WebOrd.Requests.Orders;
using ERP.Domain.Components;
using Infralution.Localization.Wpf.Properties;
using MailKit.Search;
using MimeKit;
using MongoDB.Bson;
using MongoDB.Driver;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>The mail exchanges of WebOrd, Renmevia and CydaVan through the SMTP and IMAP servers, and the AI orders
    /// through the MongoDB stand-in. The mailbox is shared, so each run uses its own document numbers.</summary>
    public class WebordTests
    {
        /// <summary>
        /// Chosen once when the class is first used. Data uses Doc, Doc + 1 and Doc + 2 as document
        /// numbers, and the mail searches use the same numbers.
        /// </summary>
        private static readonly int Doc = new Random().Next(100000, 999999);

        /// <summary>Both ends in one database: we are customer 1 of supplier 1 (which issues the delivery notes). Purchase
        /// order 1: row 1 a sheet of a BOM with a double-wall quality and three scores, row 2 a sheet of a BOM without
        /// quality, row 3 a sheet detail without quality. Outbound note 1 of the supplier ships row 1, closing it. Purchase
        /// order 2 (row 4) is for the Spanish sheet suppliers.</summary>
        private static readonly string Data = $@"
INSERT INTO Currencies (Id, Code) VALUES (1, 'EUR');
INSERT INTO Cities (Id, Name) VALUES (1, 'Verona');
INSERT INTO Certifications (Id, Code) VALUES (1, 'FSCM100');
INSERT INTO Suppliers (Id, Code, ExternalCode, Name1, VatNumber, Cap, CurrencyId, Discount1, Discount2, CertificationId) VALUES (1, 'F001', 'CLI-77', 'ONDULATI FORNITORE SRL', '09876543210', '37100', 1, 2, 3, 1);
INSERT INTO Customers (Id, Code, Name1, VatNumber) VALUES (1, '00042', 'CARTOTECNICA ESEMPIO SPA', '01234567890');
INSERT INTO Deposits (Id, ExternalCode, Description, Address, CityId) VALUES (1, 'DEP01', 'Magazzino centrale', 'Via Roma 1', 1);
INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 0);
INSERT INTO ProductGroups (Id, Code, MaterialId) VALUES (1, 'LA', 1);
INSERT INTO MeasureUnits (Id, Code, Type) VALUES (1, 'NR', 0), (2, 'MQ', 4);
INSERT INTO FluteDefinitions (Id, Code, Position) VALUES (1, 'BC', 1);
INSERT INTO PaperTypes (Id, Code) VALUES (1, 'KRA 25'), (2, 'FLU 11'), (3, 'TES 14');
INSERT INTO Qualities (Id, Code, IsProductionQuality, FluteId, FluteDefinitionId, OuterlinerId, Flute1Id, Innerliner1Id, Flute2Id, Innerliner2Id) VALUES (1, 'BC-KFT', 1, 1, 1, 1, 2, 3, 2, 3), (2, 'BC-KFT2', 1, 1, 1, 1, 2, 3, 2, 2);
INSERT INTO QualitySuppliers (SupplierId, QualityId, Code) VALUES (1, 1, '8412345000017');
INSERT INTO ScoreTypes (Id, Code, ExternalCode, IsDefault) VALUES (1, 'A', 'A', 0), (2, 'N', 'N', 1);
INSERT INTO ComboBoxItems (Id, Name) VALUES (156, 'Vertical');
INSERT INTO Products (Id, Code, Description1, ProductGroupId, MainMeasureUnitId, Dimension1, Dimension2) VALUES (1, 'LAS00001', 'Lastra BC', 1, 1, 1200, 800), (2, 'SC000001', 'Scatola', 1, 1, NULL, NULL),
    (3, 'LAS00003', 'Lastra', 1, 1, NULL, NULL), (4, 'SC000003', 'Scatola', 1, 1, NULL, NULL), (5, 'LAS00005', 'Lastra', 1, 1, NULL, NULL), (6, 'PALEPAL', 'Pallet EPAL', NULL, 1, NULL, NULL);
INSERT INTO Boms (Id, ProductId, CreatedAt) VALUES (1, 2, '2025-01-01'), (2, 4, '2025-01-01');
INSERT INTO BomDetails (Id, SheetWidth, SheetLength, ProductionQualityId) VALUES (1, 1200, 800, 1), (2, 1000, 700, NULL);
INSERT INTO BomComponents (BomId, ProductId) VALUES (1, 1), (2, 3);
INSERT INTO BomsScoreTypes (BomId, OrientationId, ScoreTypeId, Sequence, Value) VALUES (1, 156, 1, 1, 120), (1, 156, 1, 2, 560), (1, 156, 1, 3, 120);
INSERT INTO ProductSheetDetails (Id, ProductId, SheetWidth, SheetLength) VALUES (1, 5, 900, 600);
INSERT INTO Suppliers (Id, Code, Name1, CurrencyId) VALUES (2, 'F002', 'PROGROUP PAPIER GMBH', 1);
INSERT INTO PurchaseOrders (Id, SupplierId, DocumentNumber, DocumentDate, CurrencyId, DepositId) VALUES (1, 1, '{Doc}', '2025-06-10', 1, 1), (2, 1, '{Doc + 1}', '2026-12-05', 1, 1), (3, 2, '{Doc + 2}', '2025-06-10', 1, 1);
INSERT INTO PurchaseOrderRows (Id, PurchaseOrderId, RowNumber, ProductId, DeliveryDate, MainQuantity, InvoiceValuePerUnit, MainMeasureUnitId, InvoiceMeasureUnitId, AlternativeMeasureUnitId) VALUES
    (1, 1, 1, 1, '2025-06-20', 1500, 0.4575, 1, 2, 2), (2, 1, 2, 3, '2025-06-21', 900, 0.312, 1, 2, 2), (3, 1, 3, 5, '2025-06-22', 700, 0.25, 1, 2, 2), (4, 2, 1, 1, '2026-12-18', 2500, 0.44, 1, 2, 2),
    (5, 3, 1, 1, '2025-06-20', 1500, 0.4575, 1, 2, 2), (6, 3, 2, 3, '2025-06-21', 900, 0.312, 1, 2, 2), (7, 3, 3, 5, '2025-06-22', 700, 0.25, 1, 2, 2);
INSERT INTO NoteUsages (Id, EntityName, IsPrintable) VALUES (1, 'PurchaseOrder', 1), (2, 'PurchaseOrderRow', 1);
INSERT INTO Notes (NoteUsageId, TableRecordId, Text) VALUES (1, 1, 'Consegna mattino'), (2, 1, 'Bancali 120x80'), (2, 4, 'Bancali da 500');
INSERT INTO TransactionTypes (Id, Code, TreatmentId) VALUES (2, '01', 30);
INSERT INTO SalesOrderRows (Id, ProductId, CustomerReference, CustomerReferenceRow, ShippingDate) VALUES (1, 1, '{Doc}', 1, '2025-06-12');
INSERT INTO Deliveries (Id, SalesOrderRowId, ShippingDate) VALUES (1, 1, '2025-06-12');
INSERT INTO ProductTransactions (Id, CustomerId, TransactionTypeId, DocumentNumber, DocumentDate, CurrencyId, DepositId) VALUES (1, 1, 2, '{Doc}', '2025-06-12', 1, 1);
INSERT INTO ProductTransactionRows (ProductTransactionId, RowNumber, ProductId, MainMeasureUnitId, MainQuantity, InvoiceMeasureUnitId, InvoiceQuantity, InvoiceValuePerUnit, UdcNumber, IsClosed, DeliveryId)
    VALUES (1, 1, 1, 1, 1500, 2, 1440, 0.4575, 3, 1, 1);
INSERT INTO PalletTypes (Id, Code, IsFromSupplier) VALUES (1, 'EPAL', 1);
INSERT INTO PalletTypeDetails (PalletTypeId, ProductId, Sequence) VALUES (1, 6, 1);
INSERT INTO Tables (Id, EntityName) VALUES (1, 'Supplier'), (2, 'Deposit');
INSERT INTO Subjects (Id, TableId, TableRecordId) VALUES (1, 1, 1), (2, 2, 1);";

        /// <summary>
        /// Settings are built as name=value pairs joined by '|' and split back. Each pair is cut at
        /// '=', and only the name before the first '=' and the part up to a second one are kept.
        /// </summary>
        private static TestDatabase Seeded() {
            var db = new TestDatabase();
            var settings = "Webord.MailSettings.Sender=cyronor|Webord.MailSettings.Password=cyronor|Webord.MailSettings.SMTP=127.0.0.1|Webord.MailSettings.Port=2525|" +
                "Webord.MailSettings.POP=localhost|Webord.MailSettings.PopPort=993|Webord.FileParams.CompanyVat=01234567890|Webord.FileParams.CompanyCap=20100|" +
                "Webord.FileParams.CompanyName=CARTOTECNICA ESEMPIO SPA|Webord.FileParams.FileNameSourceOrganization=CARTO|Webord.DdtOutput.IsConnected=1|" +
                $"Webord.DdtOutput.AttachmentPath={Path.GetTempPath()}|AdministrativeInformations.PartitaIva=09876543210|" +
                "AdministrativeInformations.HeadquartersInformation.Name1=ONDULATI FORNITORE SRL|Advanced.ComboBoxItemsIds.ScoreOrientation:Vertical=156|" +
                "Advanced.ComboBoxItemsIds.TransactionTypeTreatments:Outbound=30";
            // Renmevia and CydaVan get the same mail account under their own prefixes, with IMAP
            // port 143 where Webord uses 993, plus a base company name and code.
            foreach (var module in new[] { "Renmevia", "CydaVan" })
                settings += $"|CyroNor.{module}.MailSettings.Sender=cyronor|CyroNor.{module}.MailSettings.Password=cyronor|CyroNor.{module}.MailSettings.SMTP=127.0.0.1|" +
                    $"CyroNor.{module}.MailSettings.Port=2525|CyroNor.{module}.MailSettings.POP=localhost|CyroNor.{module}.MailSettings.PopPort=143|" +
                    $"CyroNor.{module}.BaseCompanyName=CARTOTECNICA ESEMPIO SPA|CyroNor.{module}.BaseCompanyCode=CE01";
            foreach (var setting in settings.Split('|'))
                db.Setting(setting.Split('=')[0], setting.Split('=')[1]);
            // Settings are written before Data runs, and the caller disposes the returned
            // database.
            db.Sql(Data);
            return db;
        }

        /// <summary>
        /// Trims each output line and returns count lines starting at the first one equal to first.
        /// If first never appears, the array is empty and the equality assertions show the whole
        /// expected list.
        /// </summary>
        private static string[] Lines(Start.Result result, string first, int count) =>
            result.Output.Split('\n').Select(x => x.TrimEnd()).SkipWhile(x => x != first).Take(count).ToArray();

        [DbFact]
        public void PurchaseOrderMailedIsReadBackByGetOrders() {
            using var db = Seeded();
            // Both ends share one database and one mail account, so GetOrders finds the mail sent
            // to the supplier address in the same mailbox.
            var sent = Start.Run("Webord.SendPurchaseOrder", "1", "ordini@ondulati.example");
            var read = Start.Run("Webord.GetOrders", "7");

            // The send result is the last printed line.
            Assert.Equal("True", sent.Output.Trim().Split('\n').Last());
            string header = $"Mail order {Doc} of customer 1 CARTOTECNICA ESEMPIO SPA";
            // The rows without a quality keep the later columns in place; the sheet-detail layout writes the row number less one.
            Assert.Equal(new[] { header,
                "  row 1 1200x800 quantity 1500 price 0.4575 per unit 2 delivery 2025-06-20 quality 1 scores 120A-560A-120A notes 'Consegna mattino  Bancali 120x80'",
                "  row 2 1000x700 quantity 900 price 0.312 per unit 2 delivery 2025-06-21 quality 0 scores  notes 'Consegna mattino'",
                "  row 2 900x600 quantity 700 price 0.25 per unit 2 delivery 2025-06-22 quality 0 scores  notes 'Consegna mattino'" }, Lines(read, header, 4));

            // A mailbox that can't be read is an error, not an empty list of orders.
            db.Sql("UPDATE Settings SET Value = 'wrong' WHERE Name = 'Password' AND SettingCategoryId = (SELECT Id FROM SettingCategories WHERE Name = 'Webord.MailSettings')");
            // Only the Webord.MailSettings password changes, so the Renmevia and CydaVan settings
            // stay as seeded.
            var failed = Start.Run("Webord.GetOrders", "7");
            Assert.Equal((1, ""), (failed.ExitCode, failed.Output.Trim()));
        }

        [DbFact]
        public void ProgroupOrderWritesBlanksForAMissingQualityOrQualityCode() {
            using var db = Seeded();
            // Purchase order 3 belongs to supplier 2, whose layout is a text file. Its path is the
            // output line ending in .txt, read below.
            var sent = Start.Run("Webord.SendPurchaseOrder", "3", "bestellung@progroup.example");

            Assert.Equal(0, sent.ExitCode);
            var rows = File.ReadAllLines(sent.Output.Split('\n').Select(x => x.Trim()).First(x => x.EndsWith(".txt")));
            // The flute code and the 42-character quality code, or 45 blanks, then the sheet's size.
            Assert.Contains("BC".PadRight(45) + "0000012000800", rows[0]);
            Assert.Contains(new string(' ', 45) + "0000010000700", rows[1]);
            Assert.Contains(new string(' ', 45) + "0000009000600", rows[2]);
        }

        [Fact]
        public void CapabilitiesAreReadFromTheConfiguredMailHost() {
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            try {
                // Capabilities writes to Console, so the output is captured by swapping
                // Console.Out, and finally restores it even if the call throws.
                new MailRepository("localhost", 993, "cyronor", "cyronor").Capabilities();
            }
            finally {
                Console.SetOut(oldOut);
            }
            // The check expects the local IMAP server to report Dovecot as its name.
            Assert.Contains("name = Dovecot", output.ToString());
        }

        [DbFact]
        public void DeliveryNoteMailedIsPreviewedThenImportedOnce() {
            using var db = Seeded();
            // SendDdt mails outbound note 1, and GetInbounds lists it without importing.
            // ImportInbound runs twice to show the second run adds nothing, and a second preview
            // shows the note is no longer listed.
            var sent = Start.Run("Webord.SendDdt", "1", "ddt@cartotecnica.example");
            var preview = Start.Run("Webord.GetInbounds", "5");
            var first = Start.Run("Webord.ImportInbound");
            var second = Start.Run("Webord.ImportInbound");
            var previewAfter = Start.Run("Webord.GetInbounds", "5");

            Assert.Equal((0, 0, 0, 0), (sent.ExitCode, preview.ExitCode, first.ExitCode, second.ExitCode));
            // The preview names the note, its date, its supplier and each row with the purchase
            // order row it ships and its quantity.
            Assert.Contains($"{Doc} 2025-06-12 supplier 1: 1 rows (order row 1 quantity 1500.0000)", preview.Output);
            Assert.DoesNotContain($"{Doc} 2025-06-12", previewAfter.Output);
            using var context = db.Context();
            // Exactly one DynaDdtOutput sync for outbound transaction 1 remains after all the
            // runs.
            Assert.Single(context.ProductTransactionSyncs.Where(x => x.ProductTransactionId == 1 && x.Type == "DynaDdtOutput"));
            // The imported note has the outbound note's number but belongs to supplier 1, which
            // tells it apart from transaction 1 of customer 1.
            var inbound = context.ProductTransactions.Single(x => x.DocumentNumber == Doc.ToString() && x.SupplierId == 1);
            var row = inbound.ProductTransactionRows.Single();
            // The closed flag comes from the note's last column.
            Assert.Equal((1, 1, 1500m, 1440m, 3, true), (inbound.TransactionTypeId, row.PurchaseOrderRowId.Value, row.MainQuantity, row.InvoiceQuantity.Value, row.UdcNumber, row.IsClosed));
        }

        [DbFact]
        public void AiOrdersAreListedUntilProcessedAndCanBeDeleted() {
            using var db = Seeded();
            using var mongo = new MongoStandIn.Server(0);
            mongo.Start();
            // Points the program's connection string at the local server; finally removes it
            // again.
            SetMongo($"mongodb://127.0.0.1:{mongo.Port}");
            try {
                var collection = new MongoClient($"mongodb://127.0.0.1:{mongo.Port}").GetDatabase("Jalvovik_Data").GetCollection<BsonDocument>("Webords_AI");
                // Four orders: 7001 open and three days old, 7002 already processed, 6001 open and
                // ninety days old, 8001 open with no date.
                collection.InsertMany(new[] { AiOrder("7001", "CARTOTECNICA ESEMPIO SPA", false, DateTime.Today.AddDays(-3)), AiOrder("7002", "BETA SRL", true, DateTime.Today),
                    AiOrder("6001", "GAMMA SRL", false, DateTime.Today.AddDays(-90)), AiOrder("8001", "ALFA SRL", false, null) });

                // The listed output shows 8001 then 7001, with neither 7002 nor 6001.
                var listed = Start.Run("Webord.GetAIOrders", "40");
                var order = DynaOrdOrders.Get_AI_Orders(40).Result.Single(x => x.CustomerReference == "7001");
                order.CustomerId = 1;
                order.Rows[0].ProductionQualityId = 2;
                // A customer and a quality are set on 7001 before it is saved; the listing after
                // the update holds only 8001.
                string updated = DynaOrdOrders.UpdateMongoDocument(order);
                var left = DynaOrdOrders.Get_AI_Orders(40).Result;
                string deleted = DynaOrdOrders.DeleteMongoDocument(order);

                string row = $"  row 1 1200x800 quantity 2000 price 0.45 per unit 2 delivery {DateTime.Today.AddDays(10):yyyy-MM-dd} quality 1 scores 120A-560A notes 'Urgente'";
                // Customer 0 is printed because each stored CustomerId is 0. The row line shows
                // quality 1 found from BC-KFT and each score as value then type.
                Assert.Equal(new[] { "AI order 8001 of customer 0 ALFA SRL", row, "AI order 7001 of customer 0 CARTOTECNICA ESEMPIO SPA", row }, Lines(listed, "AI order 8001 of customer 0 ALFA SRL", 4));
                // An empty string from the update or the first delete means it succeeded.
                Assert.Equal(("", "8001", ""), (updated, string.Join(",", left.Select(x => x.CustomerReference)), deleted));
                // Deleting the same order again returns the document-not-found text instead of an
                // empty string.
                Assert.Equal(Resources.DynaOrdOrders_DocumentNotFound_Text, DynaOrdOrders.DeleteMongoDocument(order));
                // Only 7002 remains among the processed documents, with its seeded customer and
                // quality code unchanged.
                var processed = collection.Find(new BsonDocument("IsProcessed", true)).ToList().Select(x => (x["CustomerReference"].AsString, x["CustomerId"].AsInt32, x["Rows"][0]["QualityCode"].AsString));
                Assert.Equal(new[] { ("7002", 0, "BC-KFT") }, processed);
            }
            finally {
                SetMongo(null);
            }
        }

        /// <summary>
        /// Builds one order in the shape the program reads: one 1200x800 row of BC-KFT with two A
        /// scores and delivery ten days ahead. A null date is stored as BSON null.
        /// </summary>
        private static BsonDocument AiOrder(string reference, string customer, bool processed, DateTime? date) => new BsonDocument {
            { "IsProcessed", processed }, { "Interface", 1 }, { "MessageId", reference + "@ai.example" }, { "CustomerName", customer }, { "CustomerId", 0 },
            { "CustomerReference", reference }, { "CustomerReferenceDate", date.HasValue ? new BsonDateTime(date.Value) : BsonNull.Value },
            { "Rows", new BsonArray { new BsonDocument { { "QualityCode", "BC-KFT" }, { "MeasureUnitCode", "MQ" }, { "CustomerReferenceRow", 1 }, { "SheetWidth", 1200 }, { "SheetLength", 800 },
                { "Quantity", new Decimal128(2000m) }, { "DeliveryDate", new BsonDateTime(DateTime.Today.AddDays(10)) }, { "Price", new Decimal128(0.45m) }, { "Notes", "Urgente" },
                { "Scores", new BsonArray { new BsonDocument { { "ScoreType", "A" }, { "Value", 120 } }, new BsonDocument { { "ScoreType", "A" }, { "Value", 560 } } } } } } }
        };

        /// <summary>Points the program's "Mongo" connection string at the stand-in; null removes it.</summary>
        private static void SetMongo(string connectionString) {
            var strings = ConfigurationManager.ConnectionStrings;
            // The collection is made writable through its private _readOnly field before it is
            // changed.
            typeof(ConfigurationElementCollection).GetField("_readOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(strings, false);
            // Removing first lets the method be called again with another string or with null.
            strings.Remove("Mongo");
            if (connectionString != null) strings.Add(new ConnectionStringSettings("Mongo", connectionString));
        }

        [DbFact]
        public void XmlPurchaseOrdersGoOutAndXmlDeliveryNotesComeIn() {
            using var db = Seeded();
            // Both modules send purchase order 2, whose number is Doc + 1. The mails are then
            // found by that number in the subject and keyed by recipient.
            var sent = new[] { Start.Run("Renmevia.SendEmail", "2", "pedidos@renmevia.example"), Start.Run("CydaVan.SendEmail", "2", "pedidos@cydavan.example") };
            // Decoded turns each attachment's transfer-encoded content back into its XML text.
            var orders = new MailRepository("localhost", 993, "cyronor", "cyronor").DownloadMessages(SearchQuery.SubjectContains($"PL {Doc + 1}")).Result
                .ToDictionary(x => x.To.ToString(), x => Decoded((MimePart)x.Attachments.Single()));
            // Each supplier mails back a delivery note from its own address for order Doc + 1,
            // reference 4.
            foreach (var supplier in new[] { "renmevia", "cydavan" })
                new MailSender($"albaranes@{supplier}.example", "127.0.0.1", 2525, "", "", false).Send(new Email(new[] { "cyronor@localhost" }.ToList(), $"Albaran {supplier}{Doc} XML", "",
                    new[] { new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(DeliveryNote(supplier + Doc))), "albaran.xml") }.ToList()));
            // Renmevia also gets a note with no pallet footer.
            new MailSender("albaranes@renmevia.example", "127.0.0.1", 2525, "", "", false).Send(new Email(new[] { "cyronor@localhost" }.ToList(), $"Albaran renmevia{Doc}B XML", "",
                new[] { new Attachment(new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", DeliveryNote($"renmevia{Doc}B").Split('\n').Where(x => !x.Contains("PieAlbaran"))))), "albaran.xml") }.ToList()));
            // CydaVan is imported as a command and its output is checked. Renmevia is imported in
            // process so the created transactions can be inspected; its callback ignores the
            // messages.
            var cydavan = Start.Run("CydaVan.ImportInbounds", "5");
            var renmeviaNotes = Renmevia.RenmeviaManager.ImportInbounds(5, message => { }).Result;
            var renmevia = renmeviaNotes.Single(x => x.DocumentNumber == "renmevia" + Doc);
            var noFooter = renmeviaNotes.Single(x => x.DocumentNumber == $"renmevia{Doc}B");

            Assert.Equal((0, 0), (sent[0].ExitCode, sent[1].ExitCode));
            Assert.Contains("<Planta>1</Planta>", orders["pedidos@renmevia.example"]);
            // CydaVan writes the BaseCompanyCode and the supplier's ExternalCode, where Renmevia
            // writes 1 as the plant.
            Assert.Contains("<Planta>CE01</Planta>\n    <CodigoCliente>CLI-77</CodigoCliente>", orders["pedidos@cydavan.example"].Replace("\r", ""));
            Assert.Contains("<TipoHendido>A</TipoHendido>\n    <CertFSC>MIX</CertFSC>", orders["pedidos@cydavan.example"].Replace("\r", ""));
            foreach (var xml in orders.Values.Select(x => x.Replace("\r", "")))
                Assert.Contains($"<SuPedido>{Doc + 1}.1_4</SuPedido>\n    <CodigoEAN>8412345000017</CodigoEAN>", xml);
            // The two pallet movements come from the EPAL footer.
            Assert.Contains($"cydavan{Doc} 2026-12-10 supplier 1: 1 rows (order row 4 quantity 2500), 2 pallet movements", cydavan.Output);
            var row = renmevia.ProductTransactionRows.Single();
            // 2500 sheets of 1200 x 800 mm are 2400 square meters.
            Assert.Equal((4, 2500m, 2400m, 2400m, true, 1), (row.PurchaseOrderRowId.Value, row.MainQuantity, row.AlternativeQuantity, row.InvoiceQuantity.Value, row.IsClosed, row.CertificationId.Value));
            // The five EPAL pallets become product 6, moved -5 for subject 1 (supplier 1) and +5
            // for subject 2 (deposit 1).
            Assert.Equal(new[] { (6, -5m, 1), (6, 5m, 2) }, renmevia.PalletMovements.Select(x => (x.ProductId.Value, x.Quantity, x.SubjectId.Value)));
            // Without a PieAlbaran footer the row is still imported, but no pallet movements are
            // made.
            Assert.Equal((1, 0), (noFooter.ProductTransactionRows.Count, noFooter.PalletMovements.Count));
        }

        /// <summary>
        /// The order number Doc + 1 with .1 and reference 4 point at purchase order row 4.
        /// Finalizada 1 closes the row, and FSCM100 matches certification 1.
        /// </summary>
        private static string DeliveryNote(string number) => $@"<AlbaranCompra>
  <CabeceraAlbaran><CodigoProveedor>F001</CodigoProveedor><NumAlbaran>{number}</NumAlbaran><Fecha>2026-12-10</Fecha></CabeceraAlbaran>
  <LineaAlbaran><NNumPedido>{Doc + 1}.1</NNumPedido><NReferencia>4</NReferencia><Unidades>2500</Unidades><Finalizada>1</Finalizada><CertFSC>FSCM100</CertFSC></LineaAlbaran>
  <PieAlbaran><Palets><Cod_Palet>EPAL</Cod_Palet><UnidadesPalet>5</UnidadesPalet></Palets></PieAlbaran>
</AlbaranCompra>";

        /// <summary>
        /// Decodes the part's content into memory and reads the bytes as UTF-8.
        /// </summary>
        private static string Decoded(MimePart part) {
            using var content = new MemoryStream();
            part.Content.DecodeTo(content);
            return Encoding.UTF8.GetString(content.ToArray());
        }
    }
}
