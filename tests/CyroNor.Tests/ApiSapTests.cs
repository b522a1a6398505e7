using System;
using System.Linq;
using System.Text.Json.Nodes;
using ERP.Database;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class ApiSapTests : IDisposable
    {
        private readonly StandIn _standIn = StandIn.Start(0);
        private readonly TestDatabase _db = new TestDatabase();

        private SapServiceLayerService Sap => _standIn.Service<SapServiceLayerService>();

        /// <summary>A customer and a supplier known to both sides; a dispatch (1, linked to 2) and an invoice of boxes
        /// (product 1, BOM 1 on one machine) shipped for sales order OC-5521, whose estimate (January 2024, 1000 pieces)
        /// has its cost lines between the second 186 divider and the 185 divider.</summary>
        public ApiSapTests() {
            _db.Setting("CyroNor.ApiSAP.Domain", _standIn.BaseUrl + "/sap");
            _db.Setting("CyroNor.ApiSAP.CompanyDb", "SBO_TEST");
            _db.Setting("CyroNor.ApiSAP.Username", "manager");
            _db.Setting("CyroNor.ApiSAP.Password", "secret");
            // These ids tie setting names to the seeded rows: material type 7 marks product 1 as a
            // finished good, treatment 41 is on transaction type 2, and states 30 and 20 are what
            // the tests later expect as Accounted and Printed.
            foreach (var (key, value) in new[] { ("ProductGroupProductTypes:FinishedGood", 7), ("TransactionTypeIsFiscal:NotFiscal", 2), ("ProductTransactionStates:Accounted", 30),
                ("TransactionTypeTreatments:Outbound", 41), ("ProductTransactionStates:Printed", 20) })
                _db.Setting("Advanced.ComboBoxItemsIds." + key, value);
            // Product code of the seeded row with Id 3, which credit-note rows are stored on.
            _db.Setting("CyroNor.ApiSAP.CreditNote.DefaultDescriptiveProductCode", "DESCR");
            Put("Users", "{\"CompanyDB\":\"SBO_TEST\",\"UserName\":\"manager\",\"Password\":\"secret\"}");
            // The credit limit 50000 is what the risk test expects to be copied onto the local
            // customer.
            Put("BusinessPartners", "{\"CardCode\":\"CNIN-0001\",\"CardName\":\"Cartones SA\",\"CardType\":\"C\",\"CreditLimit\":50000}");
            Put("BusinessPartners", "{\"CardCode\":\"PROV-0001\",\"CardName\":\"Papeles SA\",\"CardType\":\"S\"}");
            // Key facts for the tests: transaction 1 links to 2; its rows have RowNumber opposite
            // to Id order; VAT 1 is 15 % and VAT 2 is 0 %; the exchange rate is 24.5 from March
            // 1st and 25 from March 20th; the estimate details between the dividers sum to 310.
            _db.Sql("INSERT INTO Countries (Id, Name) VALUES (1, 'Honduras'); INSERT INTO Regions (Id, CountryId) VALUES (1, 1);" +
                "INSERT INTO Provinces (Id, Name, RegionId) VALUES (1, 'Francisco Morazán', 1); INSERT INTO Cities (Id, Name, ProvinceId) VALUES (1, 'Tegucigalpa', 1);" +
                "INSERT INTO Customers (Id, Code, Name1, CityId, Address, Cap) VALUES (1, 'CNIN-0001', 'Cartones SA', 1, 'Col. Kennedy 12', '11101');" +
                "INSERT INTO Suppliers (Id, Code, Name1) VALUES (1, 'PROV-0001', 'Papeles SA');" +
                "INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 7), (2, 3); INSERT INTO ProductGroups (Id, MaterialId) VALUES (1, 1), (2, 2);" +
                "INSERT INTO ProductStatus (Id, IsDefault) VALUES (1, 1);" +
                "INSERT INTO Products (Id, Code, Description1, Description2, ProductGroupId, ProductStatusId, MainMeasureUnitId, AlternativeMeasureUnitId) VALUES " +
                "(1, 'BOX-100', 'Caja 40x30x20 ', ' B flute', 1, 1, 1, 1), (2, 'PAP-KL', 'Kraftliner', NULL, 2, 1, 1, 1), (3, 'DESCR', 'Nota de crédito', NULL, 1, 1, 1, 1), (4, 'PAP-FL', 'Fluting', NULL, 2, 1, 1, 1);" +
                "INSERT INTO Currencies (Id, Code) VALUES (1, 'L'); INSERT INTO ExchangeRates (CurrencyId, Date, ExchangeRateValue) VALUES (1, '2024-03-01 00:00:00', 24.5), (1, '2024-03-20 00:00:00', 25);" +
                "INSERT INTO Deposits (Id, Code, ExternalCode) VALUES (1, 'D1', 'WH01'); INSERT INTO Vats (Id, Percentage) VALUES (1, 15), (2, 0);" +
                "INSERT INTO TransactionTypes (Id, IsFiscalId, IsCreditNote, TreatmentId) VALUES (1, 1, 0, NULL), (2, NULL, 1, 41);" +
                "INSERT INTO NoteUsages (Id, EntityName, Name) VALUES (1, 'ProductTransaction', 'General'); INSERT INTO Drivers (Id, Name1, DrivingLicense) VALUES (1, 'Juan Pérez', 'LIC-77');" +
                "INSERT INTO Orders (Id, CustomerId, CustomerReference, Date, CreatedAt) VALUES (1, 1, 'OC-5521', '2024-02-01', '2024-02-01');" +
                "INSERT INTO SalesOrderRows (Id, SalesOrderId, ProductId, EstimateId, ShippingDate) VALUES (1, 1, 1, 1, '2024-03-01'); INSERT INTO Deliveries (Id, SalesOrderRowId, ShippingDate) VALUES (1, 1, '2024-03-01');" +
                "INSERT INTO ProductTransactions (Id, CustomerId, DepositId, TransactionTypeId, DocumentDate, DocumentNumber, LinkedProductTransactionId, DriverId, LicensePlate) VALUES " +
                "(1, 1, 1, 1, '2024-03-05 00:00:00', 'DDT-1', 2, 1, 'HAB-1234'), (2, 1, 1, 1, '2024-03-04 00:00:00', 'DDT-0', NULL, NULL, NULL);" +
                "INSERT INTO ProductTransactionRows (Id, ProductTransactionId, RowNumber, ProductId, MainQuantity, ValuePerUnit, VatId, DeliveryId) VALUES " +
                "(1, 1, 2, 1, 50, 3, 2, 1), (2, 1, 1, 1, 100, 2.5, 1, 1), (3, 2, 1, 1, 10, 4, NULL, NULL);" +
                "INSERT INTO Invoices (Id, CustomerId, CurrencyId, DepositId, DocumentDate, DocumentNumber) VALUES (1, 1, 1, 1, '2024-03-06 00:00:00', 'FAC-9');" +
                "INSERT INTO InvoiceRows (Id, InvoiceId, RowNumber, ProductTransactionRowId, Quantity, ValuePerUnit) VALUES (1, 1, 1, 2, 100, 2.5), (2, 1, 2, 1, 50, 3);" +
                "INSERT INTO MachineTypes (Id, RoleCode) VALUES (1, 'CV'); INSERT INTO Machines (Id, MachineGroupId, MachineTypeId, Speed, SetUpTime, Waste, WastePercent) VALUES (1, 3, 1, 1000, 30, 10, 2);" +
                "INSERT INTO Boms (Id, ProductId, CustomerId, CreatedAt) VALUES (1, 1, 1, '2024-01-01'); INSERT INTO BomDetails (Id, BoxLength, BoxWidth, BoxHeight, M2Sheet, ProductionQualityId) VALUES (1, 400, 300, 200, 0.5, 1);" +
                "INSERT INTO BomRoutings (Id, BomId, Sequence, MachineId, QuantityPerBundle) VALUES (1, 1, 1, 1, 10), (2, 1, 2, 1, 25); INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (1, 1), (1, 2);" +
                "INSERT INTO FluteDefinitions (Id, Flute, Position, TakeUpFactor) VALUES (1, 'B', 1, 1.3); INSERT INTO PaperTypes (Id, Code, ActualGrammage) VALUES (1, 'KL', 140), (2, 'FL', 120);" +
                "INSERT INTO Qualities (Id, FluteId, OuterlinerId, Flute1Id, Innerliner1Id) VALUES (1, 1, 1, 2, 1); INSERT INTO PaperTypeProductRanges (PaperTypeId, ProductId) VALUES (1, 2), (2, 4);" +
                "INSERT INTO MonthlyValues (ProductId, Year, Month, Value, Quantity) VALUES (2, 2023, 12, 1000, 1000), (4, 2023, 12, 800, 1000), (2, 2024, 1, 9999, 1);" +
                "INSERT INTO HourlyMachineFinalCosts (MachineId, Year, Month, FixCost, VariableCost, AmortizationCost) VALUES (1, 2023, 12, 100, 60, 20);" +
                "INSERT INTO Costs (Id, Code) VALUES (1, 'CARTA'), (2, 'AGGCARTA'), (3, 'FIXPROD'), (4, 'VARPROD'), (5, 'AMMAVV'), (6, 'MARGIN');" +
                "INSERT INTO EstimateStructureDetails (Id, TypeId, CostId) VALUES (1, 186, NULL), (2, 186, NULL), (3, NULL, 1), (4, NULL, 2), (5, NULL, 3), (6, NULL, 4), (7, NULL, 5), (8, 185, NULL), (9, NULL, 6);" +
                "INSERT INTO Estimates (Id, BomId, Date, Quantity) VALUES (1, 1, '2024-01-15 10:00:00', 1000);" +
                "INSERT INTO EstimateDetails (EstimateId, EstimateStructureDetailId, Price) VALUES (1, 1, 0), (1, 2, 0), (1, 3, 200), (1, 4, 20), (1, 5, 50), (1, 6, 30), (1, 7, 10), (1, 8, 0), (1, 9, 100);" +
                "INSERT INTO ProductionOrderRows (Id, EstimateId, Quantity, ProductId, ProductionDate) VALUES (1, 1, 500, 1, '2024-01-20')");
        }

        public void Dispose() {
            _db.Dispose();
            _standIn.Dispose();
        }

        private void Put(string collection, string json) => Sap.Collections[collection].Add(JsonNode.Parse(json).AsObject());

        /// <summary>
        /// Document lines are under "DocumentLines" by default; journal entries pass
        /// "JournalEntryLines".
        /// </summary>
        private static JsonArray Lines(JsonObject document, string name = "DocumentLines") => document[name].AsArray();

        [DbFact]
        public void LoginAndBusinessPartnerReads() {
            // Login alone must succeed and print a session id line.
            Assert.StartsWith("SessionId: ", Start.Run("ApiSAP.Authenticate").Output);
            // With one partner of each card type, the single reads print the code and the list
            // reads print 1.
            Assert.Equal(new[] { "CNIN-0001", "1", "PROV-0001", "1" }, new[] { Start.Run("ApiSAP.GetCustomer", "1"), Start.Run("ApiSAP.GetCustomers"),
                Start.Run("ApiSAP.GetSupplier", "1"), Start.Run("ApiSAP.GetSuppliers") }.Select(x => x.Output.Trim()));
        }

        [DbFact]
        public void RefusedLoginIsReportedAndNothingIsStored() {
            _db.Sql("UPDATE Settings SET Value = 'wrong' WHERE Name = 'Password'");

            var result = Start.Run("ApiSAP.StoreBulkCustomerRiskInfos", "2024-03-31");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("Fail to login", result.Error);
            using var db = _db.Context();
            // The seeded credit limit of 50000 was not copied, so a refused login stops before any
            // customer is updated.
            Assert.Equal(0, db.Customers.Single().CreditLimit);
        }

        [DbFact]
        public void RisksAreDueMinusCreditsOverdueOrCurrentAtTheDate() {
            // Overdue at March 10th: this 1000 invoice due on March 5th.
            Put("Invoices", "{\"CardCode\":\"CNIN-0001\",\"DocDate\":\"2024-03-01\",\"DocDueDate\":\"2024-03-05\",\"DocTotal\":1000}");
            // Current at March 10th (due April 4th) but overdue by April 30th.
            Put("Invoices", "{\"CardCode\":\"CNIN-0001\",\"DocDate\":\"2024-03-04\",\"DocDueDate\":\"2024-04-04\",\"DocTotal\":400}");
            // Dated March 11th, so left out at March 10th and current at April 30th.
            Put("Invoices", "{\"CardCode\":\"CNIN-0001\",\"DocDate\":\"2024-03-11\",\"DocDueDate\":\"2024-05-11\",\"DocTotal\":7000}");
            // The 300 credit note is overdue on both dates and is subtracted from the overdue
            // part: 1000 - 300 = 700 at March 10th.
            Put("CreditNotes", "{\"CardCode\":\"CNIN-0001\",\"DocDate\":\"2024-03-02\",\"DocDueDate\":\"2024-03-02\",\"DocTotal\":300}");

            Assert.Equal(0, Start.Run("ApiSAP.StoreCustomerRiskInfos", "1", "2024-03-10").ExitCode);
            using (var db = _db.Context())
                Assert.Equal((50000m, 700m, 400m), db.Customers.Select(x => new { x.CreditLimit, x.ExpiredAccountingRisk, x.AccountingRisk }).AsEnumerable().Select(x => (x.CreditLimit, x.ExpiredAccountingRisk, x.AccountingRisk)).Single());

            // At April 30th the overdue part is 1000 + 400 - 300 = 1100 and only the 7000 invoice
            // is current.
            Assert.Equal(0, Start.Run("ApiSAP.StoreBulkCustomerRiskInfos", "2024-04-30").ExitCode);
            using (var db = _db.Context())
                Assert.Equal((1400m - 300m, 7000m), db.Customers.Select(x => new { x.ExpiredAccountingRisk, x.AccountingRisk }).AsEnumerable().Select(x => (x.ExpiredAccountingRisk, x.AccountingRisk)).Single());
        }

        [DbFact]
        public void ProductIsPostedAsAnItemAndAnExistingOneIsReported() {
            // Product 1 is a finished good (material type 7) and product 2 is not; their items
            // differ in group and purchase and sales flags.
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateProduct", "1").ExitCode);
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateProduct", "2").ExitCode);
            var again = Start.Run("ApiSAP.CreateOrUpdateProduct", "1");

            // The item name is Description1 and Description2 with their outer spaces dropped,
            // joined by one space.
            Assert.Equal("{\"ItemCode\":\"BOX-100\",\"Series\":3,\"ItemName\":\"Caja 40x30x20 B flute\",\"ItemsGroupCode\":104,\"PurchaseItem\":\"tNO\",\"SalesItem\":\"tYES\",\"InventoryItem\":\"tYES\",\"Valid\":\"tYES\"}",
                Sap.Collections["Items"][0].ToJsonString());
            Assert.Equal((102, "tYES", "tNO"), ((int)Sap.Collections["Items"][1]["ItemsGroupCode"], (string)Sap.Collections["Items"][1]["PurchaseItem"], (string)Sap.Collections["Items"][1]["SalesItem"]));
            // Posting an item whose code already exists fails with exit code 1 and the service's
            // message on the error stream.
            Assert.Equal((1, "Response Data Error: Item 'BOX-100' already exists"), (again.ExitCode, again.Error.Trim()));
        }

        [DbFact]
        public void DispatchOrderIsPostedOnceWithItsLinkedRowsAndItsNumberIsWrittenBack() {
            // Run twice on purpose: the assertion below finds a single invoice, so the second run
            // posts nothing new.
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateDispatchOrder", "1").ExitCode);
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateDispatchOrder", "1").ExitCode);

            // The dispatch is sent as a reserve invoice on the customer, dated by the
            // transaction's document date.
            var invoice = Assert.Single(Sap.Collections["Invoices"]);
            Assert.Equal(("CNIN-0001", "2024-03-05", "S", "tYES"), ((string)invoice["CardCode"], (string)invoice["DocDate"], (string)invoice["U_FIS"], (string)invoice["ReserveInvoice"]));
            // Row number order, then the linked transaction's rows; a VAT line carries only its price after VAT.
            Assert.Equal(new[] { "100 0 2.875 0.375 ISV", "50 3 0 0 EXE", "10 4 0 0 EXE" },
                Lines(invoice).Select(x => $"{x["Quantity"]} {x["UnitPrice"]} {x["PriceAfterVAT"]} {x["VatSum"]} {x["TaxCode"]}"));
            // Trace of the first line: 100 at 2.5 with 15 % VAT gives 2.5 x 1.15 = 2.875 after VAT
            // and 0.375 of VAT per unit; 0 % rows and the row with no VAT are exempt and keep
            // their unit price.
            using var db = _db.Context();
            var transaction = db.ProductTransactions.Single(x => x.Id == 1);
            // The number "1" of the posted invoice is written back, its date used for invoice and
            // payment dates, and the state set to the Accounted id 30.
            Assert.Equal(("1", new DateTime(2024, 3, 5), new DateTime(2024, 3, 5), 30), (transaction.InvoiceNumber, transaction.InvoiceDate, transaction.PaymentDate, transaction.StateId));
        }

        [DbFact]
        public void ServiceErrorIsReportedAndNothingIsWritten() {
            _db.Sql("UPDATE Customers SET Code = 'CNIN-9999'");

            var result = Start.Run("ApiSAP.CreateOrUpdateDispatchOrder", "1");

            Assert.Equal(1, result.ExitCode);
            Assert.Contains("Invalid BP code", result.Error);
            using var db = _db.Context();
            // A refused post leaves the transaction without an invoice number.
            Assert.Null(db.ProductTransactions.Single(x => x.Id == 1).InvoiceNumber);
        }

        [DbFact]
        public void InvoiceCarriesAddressTransportAndViewDataAndItsFiscalNumberIsWritten() {
            // Invoice 1's rows point at transaction rows 2 and 1, so transport data comes from
            // dispatch 1: its driver and licence plate.
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateInvoice", "1").ExitCode);

            var invoice = Assert.Single(Sap.Collections["Invoices"]);
            // The address is the customer's address with its postal code in brackets, then city,
            // province and country on a second line; U_OC carries the invoice's own document
            // number.
            Assert.Equal(("Col. Kennedy 12(11101)\nTegucigalpa - Francisco Morazán - Honduras\n", "Juan Pérez", "HAB-1234", "LIC-77", "FAC-9", "L"),
                ((string)invoice["Address2"], (string)invoice["U_NOMT"], (string)invoice["U_MARPA"], (string)invoice["U_LICE"], (string)invoice["U_OC"], (string)invoice["DocCurrency"]));
            // The order reference of the rows' sales order; the bundle of the BOM's last step.
            Assert.Equal(new[] { "100 ISV OC-5521 25 400x300x200", "50 EXE OC-5521 25 400x300x200" },
                Lines(invoice).Select(x => $"{x["Quantity"]} {x["TaxCode"]} {x["U_orden"]} {x["PackageQuantity"]} {x["U_medida"]}"));
            // Invoice rows reach the order reference through delivery, sales order row and order;
            // the size is the BOM's box length, width and height.
            using var db = _db.Context();
            // The fiscal number "1" is written back, with the document date as expiry date and the
            // Accounted state 30.
            Assert.Equal(("1", new DateTime(2024, 3, 6), 30), db.Invoices.AsEnumerable().Select(x => (x.FiscalNumber, x.ExpirationDate.Value, x.StateId.Value)).Single());
        }

        [DbFact]
        public void CreditNoteIsPostedAsACreditNote() {
            // Transaction type 2 is a credit note type, so transaction 2 goes to CreditNotes and
            // never to Invoices.
            Assert.Equal(0, Start.Run("ApiSAP.CreateOrUpdateCreditNote", "2").ExitCode);

            Assert.Empty(Sap.Collections["Invoices"]);
            var note = Assert.Single(Sap.Collections["CreditNotes"]);
            // Its single row, 10 at 4 with no VAT, is sent as exempt.
            Assert.Equal("BOX-100 10 4 EXE", Lines(note).Select(x => $"{x["ItemCode"]} {x["Quantity"]} {x["UnitPrice"]} {x["TaxCode"]}").Single());
        }

        [DbFact]
        public void CreditNotesOfThePeriodBecomeTransactionsWithTheirCommentsOnce() {
            // This partner exists on the SAP side but has no local customer, which produces the
            // reported error below.
            Put("BusinessPartners", "{\"CardCode\":\"CNIN-0002\",\"CardType\":\"C\"}");
            Put("CreditNotes", "{\"CardCode\":\"CNIN-0001\",\"DocNum\":7,\"DocDate\":\"2024-03-10\",\"DocCurrency\":\"L\",\"Comments\":\"Devolución\",\"DocumentLines\":[" +
                "{\"ItemCode\":\"BOX-100\",\"Quantity\":20,\"Price\":2.5,\"WarehouseCode\":\"WH01\"},{\"ItemCode\":\"BOX-100\",\"Quantity\":5,\"Price\":3,\"WarehouseCode\":\"WH01\"}]}");
            // Dated April 1st, so outside the March period and never read.
            Put("CreditNotes", "{\"CardCode\":\"CNIN-0001\",\"DocNum\":8,\"DocDate\":\"2024-04-01\",\"DocCurrency\":\"L\",\"DocumentLines\":[]}");
            Put("CreditNotes", "{\"CardCode\":\"CNIN-0002\",\"DocNum\":9,\"DocDate\":\"2024-03-11\",\"DocCurrency\":\"L\",\"DocumentLines\":[{\"ItemCode\":\"BOX-100\",\"Quantity\":1,\"Price\":1,\"WarehouseCode\":\"WH01\"}]}");

            var result = Start.Run("ApiSAP.StoreCreditNotes", "2024-03-01", "2024-03-31");

            // The unknown customer's note is reported; the other is stored, with its rows on the descriptive product.
            Assert.Equal((1, "Notification 1/1: ERROR(s) ApiSap: Customer not found"), (result.ExitCode, result.Error.Trim()));
            using (var db = _db.Context()) {
                // Only note 7 is stored, as the one transaction added after the two seeded ones.
                var stored = db.ProductTransactions.Include("ProductTransactionRows").Single(x => x.Id > 2);
                // Stored with the credit note type 2, the Printed state 20 and the currency whose
                // code matches "L".
                Assert.Equal(("7", new DateTime(2024, 3, 10), 2, 20, 1), (stored.DocumentNumber, stored.DocumentDate, stored.TransactionTypeId, stored.StateId, stored.CurrencyId));
                // Each line keeps its quantity and price but is put on product 3, with the line's
                // item BOX-100 kept as the linked product.
                Assert.Equal(new[] { "1 3 1 20 2.5", "2 3 1 5 3" }, stored.ProductTransactionRows.OrderBy(x => x.RowNumber)
                    .Select(x => $"{x.RowNumber} {x.ProductId} {x.LinkedProductId} {x.MainQuantity:0.##} {x.ValuePerUnit:0.##}"));
                // The note's comments become one note row pointing at the new transaction.
                Assert.Equal(("Devolución", stored.Id), db.Notes.AsEnumerable().Select(x => (x.Text, x.TableRecordId.Value)).Single());
            }
            // Reading note 7 again is refused rather than stored twice.
            Assert.Contains("Already exists", Start.Run("ApiSAP.StoreCreditNotes", "2024-03-10", "2024-03-10").Error);
        }

        [DbFact]
        public void StandardCostsComeFromTheEstimateRepricedWithThePreviousMonth() {
            // The production order row's estimate gives the per-unit cost from its lines alone.
            Assert.Equal(0, Start.Run("ApiSAP.SetProductionOrderRowStandardCostPerUnit", "1").ExitCode);
            Assert.Equal(0, Start.Run("ApiSAP.SetStandardSalesCostPerUnit", "1", "false").ExitCode);
            // A number and date make the dispatch sendable; with the link removed, only its own
            // rows count.
            _db.Sql("UPDATE ProductTransactions SET InvoiceNumber = '4', InvoiceDate = '2024-03-05', LinkedProductTransactionId = NULL WHERE Id = 1");
            Assert.Equal(0, Start.Run("ApiSAP.SendStandardSalesCostPerUnit", "1", "false", "true").ExitCode);

            using (var db = _db.Context()) {
                // Lines between the dividers, 310 for 1000 pieces.
                Assert.Equal(0.31m, db.ProductionOrderRows.Single().StandardCostPerUnit);
                // 100 pieces: 125 sheets (two steps of 10 + 2 % waste) of 0.5 m2 take 17.5 kg of KL at 1.0 and 9.75 kg of fluting
                // (120 g x 1.3) at 0.8: paper 25.3, surcharge 25.3 x 20 / 200; 1.25 machine hours at 100 + 60 + 20 replace the
                // machine lines: (25.3 + 2.53 + 225) / 1000, with December's prices for the January estimate.
                Assert.Equal(0.25283m, db.ProductTransactionRows.Single(x => x.Id == 2).StandardSalesCostPerUnit);
            }
            var entry = Assert.Single(Sap.Collections["JournalEntries"]);
            // The journal entry takes the transaction's invoice number and date as reference.
            Assert.Equal(("4", "2024-03-05"), ((string)entry["Reference"], (string)entry["ReferenceDate"]));
            // Reverted: the cost account is credited; cost x quantity x the rate of March 1st.
            Assert.Equal("_SYS00000004181 619.4335 0 _SYS00000004328", Lines(entry, "JournalEntryLines").Select(x => $"{x["AccountCode"]} {(decimal)x["Debit"]:0.####} {x["Credit"]} {x["ContraAccount"]}").First());
        }

        [DbFact]
        public void StandardSalesCostOfABomWithNoRoutedStepHasNoMachineWaste() {
            // One component with no routing step leaves no machines for sheets and hours.
            _db.Sql("DELETE FROM BomComponents; INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (1, NULL)");
            Assert.Equal(0, Start.Run("ApiSAP.SetStandardSalesCostPerUnit", "1", "false").ExitCode);

            using var db = _db.Context();
            // 100 pieces are 100 sheets: 14 kg of KL at 1.0 and 7.8 kg of fluting at 0.8, surcharge 10 %, and with no machine
            // hours the estimate's own machine lines (90): (20.24 + 2.024 + 90) / 1000.
            Assert.Equal(0.112264m, db.ProductTransactionRows.Single(x => x.Id == 2).StandardSalesCostPerUnit);
        }
    }
}
