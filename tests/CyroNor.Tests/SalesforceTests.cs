/*
 * Tests the Salesforce CSV exchange end to end by running the program's commands through Start.Run
 * against a TestDatabase seeded with Data. Setup creates a private temp folder and points the
 * Customers and Quotes input and output settings at it. Import tests drop CSV files in "in". They
 * then check where each file was moved, what came out in "out" and which rows changed. Write tests
 * run the write commands on seeded ids and compare the produced lines field by field. Each test
 * disposes its database and only then deletes its folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>
    /// Every test calls Setup itself, so no two tests share a database or a folder.
    /// </summary>
    public class SalesforceTests
    {
        /// <summary>Customer C000007 (Salesforce id SF-OLD, its destination's link deleted) with quote Q26/5 and order OV9;
        /// customer C000008; the counter that numbers new customers C000042 on.</summary>
        private const string Data = @"
INSERT INTO PaymentMethods (Code, Discount1) VALUES ('BB30', 2);
INSERT INTO CarriageTypes (Code) VALUES ('FCA'); INSERT INTO TransportTypes (Code) VALUES ('TRUCK'); INSERT INTO Deadlines (Code) VALUES ('30');
INSERT INTO Currencies (Code) VALUES ('GTQ'), ('USD');
INSERT INTO Cities (Name) VALUES ('Guatemala'), ('Mixco');
INSERT INTO Tables (Name, EntityName) VALUES ('Customers', 'Customer'), ('QuoteRows', 'QuoteRow'), ('SalesOrderRows', 'SalesOrderRow');
INSERT INTO TableFields (Name, TableId) VALUES ('CustomerTypeId', 1);
INSERT INTO ComboBoxes (Description) VALUES ('CustomerTypes');
INSERT INTO ComboBoxItems (ComboBoxId, Name) VALUES (1, 'Cliente Effettivo');
INSERT INTO Counters (TableId, ConditionTableFieldId, TableFieldValueConditions, NextAvailableNumber, Padding, Prefix) VALUES (1, 1, '1', 42, 6, 'C');
INSERT INTO AdditionalFieldDefinitions (Name, TableId) VALUES ('SalesforceId', 1), ('SalesforceId', 2), ('SalesforceId', 3);
INSERT INTO Commercials (Code) VALUES ('COM1'); INSERT INTO CustomersStatisticalGroups (Description) VALUES ('Retail');
INSERT INTO Customers (Code, Name1, PaymentMethodId, CarriageTypeId, TransportTypeId, DeadlineId, CurrencyId, CityId, VatNumber, CommercialId)
    VALUES ('C000007', 'Old name, SA', 1, 1, 1, 1, 1, 1, '111', 1), ('C000008', 'Eight', 1, 1, 1, 1, 1, 1, '888', NULL);
INSERT INTO Destinations (Code, Name1, Address) VALUES ('C000007', 'Old name', 'Old address');
INSERT INTO CustomerDestinations (CustomerId, DestinationId, IsDeleted) VALUES (1, 1, 1);
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value) VALUES (1, 1, 'SF-OLD'), (2, 1, 'SFQ-1');
INSERT INTO ProductCategories (Code) VALUES ('BOX');
INSERT INTO Products (Code, Description1, ProductCategoryId, MainMeasureUnitId) VALUES ('P1', 'Caja 30x20, doble', 1, 1);
INSERT INTO Quotes (CustomerId, CustomerReference, Date, Discount1, DocumentNumber, PaymentMethodId) VALUES (1, 'REF-A', '2026-03-02 00:00:00', 10, 'Q26/5', 1);
INSERT INTO QuoteRows (QuoteId, ProductId, Price, Quantity, Discount1) VALUES (1, 1, 0.5, 1000, 5), (1, 1, 0.4, 2000, 0);
INSERT INTO Orders (CreatedAt, CustomerId, DocumentNumber, Date) VALUES ('2026-03-03 00:00:00', 1, 'OV9', '2026-03-03 00:00:00');
INSERT INTO SalesOrderRows (SalesOrderId, ProductId, RowNumber, ShippingDate, Price, Quantity, QuoteRowId, PaymentMethodId, RowDiscount1)
    VALUES (1, 1, 0, '2026-03-10 00:00:00', 0.5, 1000, 1, 1, 0), (1, 1, 1, '2026-03-10 00:00:00', 0.4, 500, NULL, 1, 10);";

        /// <summary>
        /// Column order of the customer files, read in and written out. Output lines are compared
        /// at index 1, just below this header.
        /// </summary>
        private const string Header = "SALESFORCEID,NOMBRE,TELEFONO,CODIGO,NIT,TIPO,BILLING,SHIPPING,DIAS,INDUSTRY,COMERCIAL,COBRADOR,PORTE,MEDIO,TERMINO,MONEDA,OWNER,CIUDAD,DESTINO";

        /// <summary>
        /// Returns the database and folder together. The caller must dispose the one and delete the
        /// other, which every test does in that order.
        /// </summary>
        private static (TestDatabase Db, string Folder) Setup() {
            // The "N" format gives a GUID without hyphens, so each call gets a folder no other run
            // can collide with.
            string folder = Path.Combine(Path.GetTempPath(), $"salesforce-{Guid.NewGuid():N}");
            // Parsed and Errors are where the import moves each input file after reading it.
            // CreateDirectory also creates "in" on the way.
            foreach (var sub in new[] { "in/Parsed", "in/Errors", "out" })
                Directory.CreateDirectory(Path.Combine(folder, sub));
            var db = new TestDatabase();
            db.Setting("CyroNor.Salesforce.IsConnected", true);
            // Both kinds read from the same "in" and write to the same "out", so a single folder
            // collects customer, quote and order files.
            foreach (var kind in new[] { "Customers", "Quotes" }) {
                db.Setting($"CyroNor.Salesforce.{kind}.InputAttachmentPath", Path.Combine(folder, "in"));
                db.Setting($"CyroNor.Salesforce.{kind}.OutputAttachmentPath", Path.Combine(folder, "out"));
            }
            // Only opportunity rows whose plant column equals this code are linked by ReadQuotes.
            db.Setting("CyroNor.Salesforce.Quotes.PlantCode", "GT1");
            // Seeding runs after the settings; every foreign key in Data refers to ids these
            // inserts create as 1, 2 and so on.
            db.Sql(Data);
            return (db, folder);
        }

        /// <summary>
        /// Reads a whole output file; index 0 is always the header line.
        /// </summary>
        private static string[] Lines(string folder, string name) => File.ReadAllLines(Path.Combine(folder, name));

        /// <summary>
        /// Two input files in one run: one good, one whose customer can't be written back. A second
        /// run then re-imports the new customer.
        /// </summary>
        [DbFact]
        public void ReadCustomersUpdatesByCodeNumbersNewOnesAndFilesEachInputFile() {
            var (db, folder) = Setup();
            using (db) {
                // Its CODIGO is empty, so the import must create the customer. It is kept in a
                // variable because the re-import reuses it with one field changed.
                string newCustomer = "\"SF-2\",\"Nuevo, SA\",\"6666\",\"\",\"999\",\"\",\"Calle 5\",\"Calle 6\",\"1\",\"\",\"Nuevo\",\"\",\"1\",\"1\",\"1\",\"GTQ\",\"\",\"Mixco\",\"Mixco\"";
                File.WriteAllLines(Path.Combine(folder, "in", "good.csv"), new[] { Header,
                    "\"SF-1\",\"Cajas SA\",\"5555\",\"C000007\",\"123\",\"\",\"Av 1\",\"Bodega 2\",\"1\",\"Retail\",\"Cajas\",\"\",\"1\",\"1\",\"1\",\"USD\",\"\",\"Guatemala\",\"Mixco\"",
                    newCustomer });
                // No payment method: the customer is saved, but it can't be written back.
                File.WriteAllLines(Path.Combine(folder, "in", "bad.csv"), new[] { Header,
                    "\"SF-8\",\"Eight SA\",\"\",\"C000008\",\"888\",\"\",\"\",\"\",\"\",\"\",\"\",\"\",\"1\",\"1\",\"1\",\"GTQ\",\"\",\"\",\"\"" });

                // The run still exits 0 although bad.csv fails, and the failure shows only as that
                // file landing in Errors.
                Assert.Equal(0, Start.Run("Salesforce.ReadCustomers").ExitCode);

                Assert.True(File.Exists(Path.Combine(folder, "in", "Parsed", "good.csv")));
                Assert.True(File.Exists(Path.Combine(folder, "in", "Errors", "bad.csv")));
                // Output files are named by today's date as yyyyMMdd followed by a dash and the
                // customer code.
                string today = DateTime.Today.ToString("yyyyMMdd");
                // The known code is updated and keeps its Salesforce id; the new one is numbered by the counter and
                // gets a destination of its own. The old destination's link is deleted, so C000007 gets a new one too. Its INDUSTRY
                // is its statistical group, read in and written back out.
                Assert.Equal("SF-OLD,Cajas SA,5555,C000007,123,,Av 1,Bodega 2,1,Retail,Cajas,,1,1,1,USD,,Guatemala,Mixco", Lines(folder, $"out/{today}-C000007.csv")[1]);
                // The counter row has Prefix C, Padding 6 and next number 42, so the new customer
                // becomes C000042. Only the name, which holds a comma, is quoted on output.
                Assert.Equal("SF-2,\"Nuevo, SA\",6666,C000042,999,,Calle 5,Calle 6,1,,Nuevo,,1,1,1,GTQ,,Mixco,Mixco", Lines(folder, $"out/{today}-C000042.csv")[1]);
                // Imported again with another shipping address, the new customer is found through its Salesforce id: it
                // is not created twice, and its one destination gets the new address.
                File.WriteAllLines(Path.Combine(folder, "in", "again.csv"), new[] { Header, newCustomer.Replace("Calle 6", "Calle 9") });
                // Second import: this must match C000042 through its stored Salesforce id rather
                // than create a customer C000043.
                Assert.Equal(0, Start.Run("Salesforce.ReadCustomers").ExitCode);
                using var context = db.Context();
                // The counter moved from 42 to 43 only, so across both runs just one number was
                // consumed.
                Assert.Equal(43, context.Counters.Single().NextAvailableNumber);
                // The two seeded rows plus two added by the imports; the re-import adds no
                // Salesforce id of its own.
                Assert.Equal(4, context.AdditionalFields.Count());
                // Only links that are not deleted count, so this finds the new customer's one live
                // destination and checks that its address was overwritten.
                Assert.Equal("C000042 Calle 9", context.Destinations.Where(x => x.CustomerDestinations.Any(y => y.Customer.Code == "C000042" && !y.IsDeleted))
                    .Select(x => x.Code + " " + x.Address).Single());
            }
            // Runs only after the database is disposed at the end of the using block.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Exports the seeded customer 1, quote 1 and order 1, then checks the discount arithmetic
        /// in the quote and order files.
        /// </summary>
        [DbFact]
        public void WritesCustomerQuoteAndOrderFilesWithCompoundedDiscounts() {
            var (db, folder) = Setup();
            using (db) {
                Assert.Equal(0, Start.Run("Salesforce.WriteCustomer", "1").ExitCode);
                // The quote file is named by its date and customer reference, 20260302-REF-A. Its
                // second row has no row discount: 0.4 x 2000 = 800, less 10% = 720, less 2% =
                // 705.60.
                Assert.Equal(0, Start.Run("Salesforce.WriteQuote", "1").ExitCode);
                // Both order rows go into one file named by the order date and OV9.01. Row 1: 0.5
                // x 1000 = 500, with no row discount, less 2% = 490.00. Row 2: 0.4 x 500 = 200,
                // less its 10% RowDiscount1 = 180, less 2% = 176.40.
                Assert.Equal(0, Start.Run("Salesforce.WriteOrder", "1").ExitCode);

                // The customer line carries the Salesforce id SF-OLD from AdditionalFields, and
                // its quoted name keeps the comma. The DESTINO field is empty because the seeded
                // link to the destination is deleted.
                Assert.Equal("SF-OLD,\"Old name, SA\",,C000007,111,,,,1,,,,1,1,1,GTQ,1,Guatemala,", Lines(folder, $"out/{DateTime.Today:yyyyMMdd}-C000007.csv")[1]);
                // 0.5 x 1000 less 5% (row), 10% (quote) and 2% (payment method).
                Assert.Equal(new[] { "SFQ-1,418.95,Q26/5,P1,1,REF-A,\"Caja 30x20, doble\",GT1,1000,1,2026-03-02,SF-OLD", ",705.60,Q26/5,P1,1,REF-A,\"Caja 30x20, doble\",GT1,2000,1,2026-03-02,SF-OLD" },
                    Lines(folder, "out/20260302-REF-A.csv").Skip(1));
                // An order row linked to a quote row carries that row's Salesforce id.
                Assert.Equal(new[] { ",490.00,SFQ-1,P1,1,OV9.01,\"Caja 30x20, doble\",GT1,1000,1,2026-03-03,SF-OLD", ",176.40,OV9.02,P1,1,OV9.02,\"Caja 30x20, doble\",GT1,500,1,2026-03-03,SF-OLD" },
                    Lines(folder, "out/20260303-OV9.01.csv").Skip(1));
            }
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// One opportunities file with a quote row and an order row for plant GT1, plus a row for
        /// GT2 that must be ignored.
        /// </summary>
        [DbFact]
        public void ReadQuotesLinksTheQuoteAndOrderRowsOfItsPlant() {
            var (db, folder) = Setup();
            using (db) {
                // The first line is skipped as a header whatever it holds, so "header" is enough
                // here.
                File.WriteAllLines(Path.Combine(folder, "in", "opportunities.csv"), new[] { "header",
                    "\"SFQ-2\",\"705.60\",\"Q26/5\",\"P1\",\"1\",\"REF-A\",\"Caja, doble\",\"GT1\",\"2000\",\"1\",\"2026-03-02\",\"SF-OLD\"",
                    "\"SFO-2\",\"176.40\",\"OV9.02\",\"P1\",\"1\",\"OV9.02\",\"Caja\",\"GT1\",\"500\",\"1\",\"2026-03-03\",\"SF-OLD\"",
                    "\"SFX\",\"1\",\"Q26/5\",\"P1\",\"1\",\"REF-A\",\"Caja\",\"GT2\",\"1000\",\"1\",\"2026-03-02\",\"SF-OLD\"" });

                // The order and number of the fields match those WriteQuote and WriteOrder
                // produce.
                Assert.Equal(0, Start.Run("Salesforce.ReadQuotes").ExitCode);

                // A file read without errors is moved under Parsed.
                Assert.True(File.Exists(Path.Combine(folder, "in", "Parsed", "opportunities.csv")));
                using var context = db.Context();
                // Ids above 2 skip the two seeded fields. Definition 2 (QuoteRows) gets SFQ-2 on
                // quote row 2, and definition 3 (SalesOrderRows) gets SFO-2 on order row 2. The
                // GT2 row stores nothing.
                Assert.Equal(new[] { "2 2 SFQ-2", "3 2 SFO-2" }, context.AdditionalFields.Where(x => x.Id > 2).OrderBy(x => x.Id).ToList()
                    .Select(x => $"{x.AdditionalFieldDefinitionId} {x.RecordId} {x.Value}"));
            }
            Directory.Delete(folder, true);
        }
    }
}
