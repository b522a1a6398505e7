/*
 * Runs the Peltezo jobs through Start.Run against a REST StandIn service. Most jobs push ERP
 * records and keep the returned guid; others read credit status, receptions or returns. Env builds
 * a TestDatabase seeded with Base plus the test's SQL, starts the StandIn on a free port, points
 * the Peltezo settings at it and registers the same user there. Received reads the one record of a
 * kind the service got, and Guid reads the PeltezoGuid additional field stored for an ERP record,
 * so tests compare the two. Movement runs one stock movement job in a fresh Env and formats its
 * lines for comparison.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ERP.Domain;
using RestStandIn;
using Xunit;

namespace CyroNor.Tests
{
    public class PeltezoTests
    {
        /// <summary>The ERP rows most jobs read: the tables the guids are kept for, a customer, a supplier, two products, two deposits.</summary>
        private const string Base = @"
INSERT INTO Tables (Name) VALUES ('Customers'), ('Suppliers'), ('Products'), ('PurchaseOrders'), ('ProductTransactions'), ('Deposits'), ('ProductTransactionRows');
INSERT INTO Currencies (Id, Code) VALUES (1, 'BOB');
INSERT INTO Deadlines (Id, Description) VALUES (1, 'Credito');
INSERT INTO PaymentMethods (Id, Description, FirstPaymentIn) VALUES (1, 'Credito 30', 30), (2, 'Credito 60', 60);
INSERT INTO Customers (Id, Code, Name1, CurrencyId, DeadlineId, PaymentMethodId) VALUES (1, '1 ', 'Cartones Andinos', 1, 1, 1);
INSERT INTO Suppliers (Id, Code, Name1, CurrencyId, DeadlineId) VALUES (1, 'P1', 'Papeles del Sur', 1, 1);
INSERT INTO MeasureUnits (Id, Code, ExternalCode, Type) VALUES (1, 'KG', 'KG', 7), (2, 'NR', 'PZ', 0), (3, 'M2', 'M2', 4);
INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 1), (2, 2);
INSERT INTO ProductGroups (Id, Code, Description, MaterialId) VALUES (1, 'CJ', 'Cajas', 1), (2, 'MT', 'Materiales', 2);
INSERT INTO Products (Id, Code, Description1, ProductGroupId, MainMeasureUnitId, AlternativeMeasureUnitId) VALUES (1, 'BOX-1', 'Caja', 1, 2, 2), (2, 'KRAFT', 'Papel kraft', 2, 1, 1);
INSERT INTO Deposits (Id, Description, ExternalCode) VALUES (1, 'La Paz', 'LPZ'), (2, 'El Alto', 'EA');
INSERT INTO TransactionTypes (Id, Code, InventoryEffectType) VALUES (1, 'ENT', 1), (2, 'SAL', 2), (3, 'TRF', 0);
INSERT INTO Orders (Id, CreatedAt, Date, CustomerId, DocumentNumber, IsLocked) VALUES (1, '2024-05-01', '2024-05-01', 1, '5001', 1), (2, '2024-05-02', '2024-05-02', 1, '7001', 0);
INSERT INTO SalesOrderRows (Id, SalesOrderId, RowNumber, ProductId, ShippingDate) VALUES (1, 1, 0, 1, '2024-05-25');
INSERT INTO Deliveries (Id, SalesOrderRowId, ShippingDate) VALUES (1, 1, '2024-05-25');
INSERT INTO ProductionOrderRows (Id, ProductionOrderId, RowNumber, ProductId, ProductionDate, Quantity) VALUES (1, 2, 0, 1, '2024-05-10', 1000), (2, 2, 1, 1, '2024-05-10', 1000);";

        /// <summary>A purchase order of 5000 kg of KRAFT from the supplier.</summary>
        private const string PurchaseOrder = @"
INSERT INTO CarriageTypes (Id, Code) VALUES (1, 'FOB');
INSERT INTO TransportTypes (Id, Description) VALUES (1, 'Terrestre');
INSERT INTO PurchaseOrders (Id, SupplierId, DocumentNumber, DocumentDate, DepositId, PaymentMethodId, CurrencyId, DeadlineId, TransportTypeId, CarriageTypeId, ExchangeRateValue)
  VALUES (1, 1, 'OC-1', '2024-05-01', 2, 1, 1, 1, 1, 1, 1);
INSERT INTO PurchaseOrderRows (Id, PurchaseOrderId, RowNumber, ProductId, DeliveryDate, InvoiceMeasureUnitId, MainMeasureUnitId, AlternativeMeasureUnitId, InvoiceQuantity, InvoiceValuePerUnit, MainQuantity, Grammage)
  VALUES (1, 1, 0, 2, '2024-05-20', 1, 1, 1, 5000, 0.8, 5000, 150);";

        /// <summary>Dispatch note DDT-1 to the customer: 500 boxes on two pallets of two production-order rows, 50 kg of KRAFT.</summary>
        private const string DispatchNote = @"
INSERT INTO Pallets (Id, ProductId, ProductionOrderRowId, Quantity) VALUES (1, 1, 1, 300), (2, 1, 2, 200);
INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId, CustomerId, DeadlineId, CurrencyId) VALUES (3, 2, 'DDT-1', '2024-05-25', 1, 1, 1, 1);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, RowNumber, ProductId, DeliveryId, MainMeasureUnitId, MainQuantity, InvoiceMeasureUnitId, InvoiceQuantity, InvoiceValuePerUnit, ExchangeRateValue)
  VALUES (3, 3, 0, 1, 1, 2, 500, 2, 500, 1.25, 6.96), (4, 3, 1, 2, NULL, 1, 50, 1, 50, 0.9, 6.96);
INSERT INTO ProductTransactionRowPallets (ProductTransactionRowId, PalletId, Quantity) VALUES (3, 1, 300), (3, 2, 200);";

        /// <summary>Stock movements of deposit 2: in 120 kg of KRAFT (IN-1), out 30 (OUT-1), consumed 40 + 10 (CON-1), scrap in 15 (SCR-1);
        /// a transfer of 200 boxes of production-order row 1 from deposit 1 to 2 (TR-1); a special order of 100 boxes (SP-1).</summary>
        private const string Movements = @"
INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId, HolderDepositId) VALUES (5, 3, 'TR-1', '2024-05-27', 1, 2),
  (6, 1, 'IN-1', '2024-05-27', 2, NULL), (7, 2, 'OUT-1', '2024-05-27', 2, NULL), (8, 2, 'CON-1', '2024-05-27', 2, NULL), (9, 1, 'SCR-1', '2024-05-28 00:00:00', 2, NULL), (10, 2, 'SP-1', '2024-05-27', 1, NULL);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, RowNumber, ProductId, ProductionOrderRowId, DeliveryId, MainMeasureUnitId, MainQuantity, AlternativeQuantity, InvoiceQuantity, InvoiceValuePerUnit, ValuePerUnit) VALUES
  (5, 5, 0, 1, 1, NULL, 2, 200, 200, 200, NULL, NULL), (6, 6, 0, 2, NULL, NULL, 1, 120, 120, 120, 0.8, NULL), (7, 7, 0, 2, NULL, NULL, 1, 30, 30, 30, 0.8, NULL),
  (8, 8, 0, 2, NULL, NULL, 1, 40, -40, 40, NULL, NULL), (9, 8, 1, 2, NULL, NULL, 1, 10, -10, 10, NULL, NULL), (10, 9, 0, 2, NULL, NULL, 1, 15, 15, 15, NULL, 0.5),
  (11, 10, 0, 1, NULL, 1, 2, 100, 100, 100, 1.25, NULL);";

        [DbFact]
        public void CustomerIsPushedOnceAndItsGuidKept() {
            // Two runs, while Received expects exactly one customer record, so the second run must
            // push nothing new.
            using var env = new Env();
            Assert.Equal(0, Start.Run("Peltezo.Customer", "1").ExitCode);
            Assert.Equal(0, Start.Run("Peltezo.Customer", "1").ExitCode);

            var customer = env.Received("customer");
            // The migration code 1 is the customer code with its trailing space dropped. BOB is
            // the code of currency 1.
            Assert.Equal(("Corrugado-1", "1", "BOB"), ((string)customer["jalvovikId"], (string)customer["migrationCode"], (string)customer["defaultDebtCurrency"]));
            // The guid in the pushed record is the one stored on customer 1.
            Assert.Equal((string)customer["guid"], env.Guid("Customers", 1));
        }

        /// <summary>The customer's credit status on the platform, in bolivianos: 696 overdue, 1392 current, 69.6 not invoiced, 60 days, blacklisted.</summary>
        private const string CreditStatus = @"{""migrationCode"": ""1"", ""customerTotalOverdueDebtAmount"": 696, ""customerTotalCurrentDebtAmount"": 1392,
            ""customerTotalAmountNonInvoiceSales"": 69.6, ""customerPositiveBalance"": 0, ""creditLinePaymentLimitInDays"": 60, ""isBlacklisted"": true}";

        [DbFact]
        public void CustomerStatusWritesTheRiskInBolivianosAtTheNewestRate() {
            // Two rates; the newer 6.96 is the one used.
            using var env = new Env("INSERT INTO ExchangeRates (CurrencyId, Date, ExchangeRateValue) VALUES (1, '2024-01-01', 7), (1, '2024-05-01', 6.96);");
            // The status amounts are converted at 6.96: 696 becomes 100, 1392 becomes 200 and 69.6
            // becomes 10. Zero positive balance gives AdvanceAccountingRisk 0, and 60 days picks
            // payment method 2, whose FirstPaymentIn is 60.
            env.Peltezo.SetCreditStatus(JsonNode.Parse(CreditStatus).AsObject());

            var result = Start.Run("Peltezo.CustomerStatus", "1");

            // isBlacklisted true is printed as blocked on the last output line.
            Assert.Equal("blocked", LastLine(result));
            Assert.Equal("100|200|10|0|2", env.Query("SELECT ExpiredAccountingRisk || '|' || AccountingRisk || '|' || ShippedRisk || '|' || AdvanceAccountingRisk || '|' || PaymentMethodId FROM Customers"));
        }

        [DbFact]
        public void CustomerStatusWithoutARateKeepsTheRiskAndStillGivesTheStatusAndPaymentMethod() {
            // No ExchangeRates rows here, and a known AccountingRisk of 50 to show it is kept.
            using var env = new Env("UPDATE Customers SET AccountingRisk = 50;");
            env.Peltezo.SetCreditStatus(JsonNode.Parse(CreditStatus).AsObject());

            var result = Start.Run("Peltezo.CustomerStatus", "1");

            Assert.Equal("blocked", LastLine(result));
            // The risks stay as they were, but the 60 days still select payment method 2.
            Assert.Equal("0|50|0|0|2", env.Query("SELECT ExpiredAccountingRisk || '|' || AccountingRisk || '|' || ShippedRisk || '|' || AdvanceAccountingRisk || '|' || PaymentMethodId FROM Customers"));
        }

        [DbFact]
        public void CustomerDueWritesTheReportedAmountsToTheCustomerOfThatCode() {
            using var env = new Env();
            // The due report is read from its own URL on the StandIn.
            env.Db.Setting("CyroNor.Peltezo.CustomerDueURL", env.StandIn.BaseUrl + "/erp-reports");
            // Base stores the code with a trailing space; here it becomes exactly 1, the
            // customer_id of the report.
            env.Db.Sql("UPDATE Customers SET Code = '1'");
            // The second entry's customer_id 9 has no customer, and the expected outcome is the
            // same as without it.
            env.StandIn.Service<CustomerDueService>().Put(@"[{""customer_id"": 1, ""vigent_amount"": 500, ""due_amount"": 50}, {""customer_id"": 9, ""vigent_amount"": 1, ""due_amount"": 1}]");

            Assert.Equal(0, Start.Run("Peltezo.CustomerDue").ExitCode);
            // The amounts are written as reported, with no rate applied: vigent to AccountingRisk,
            // due to ExpiredAccountingRisk.
            Assert.Equal("500|50", env.Query("SELECT AccountingRisk || '|' || ExpiredAccountingRisk FROM Customers"));
        }

        [DbFact]
        public void SupplierIsPushedAndItsGuidKept() {
            using var env = new Env();
            Assert.Equal(0, Start.Run("Peltezo.Supplier", "1").ExitCode);

            var provider = env.Received("provider");
            Assert.Equal(("Corrugado-1", "P1"), ((string)provider["jalvovikId"], (string)provider["migrationCode"]));
            Assert.Equal((string)provider["guid"], env.Guid("Suppliers", 1));
        }

        [DbFact]
        public void ProductIsPushedWithItsUnitAndItsGuidKept() {
            using var env = new Env();
            Assert.Equal(0, Start.Run("Peltezo.Product", "2").ExitCode);

            var product = env.Received("product");
            // Tracking none and the mirror product flag are expected for KRAFT, a product of group
            // MT.
            Assert.Equal(("KRAFT", "93bd644c-39fc-4a91-9868-b82f90dfd783", "none", true),
                ((string)product["sku"], (string)product["unitOfMeasureGuid"], (string)product["tracking"], (bool)product["isMirrorProductNeeded"]));
            Assert.Equal((string)product["guid"], env.Guid("Products", 2));
        }

        [DbFact]
        public void ProductValueIsTheServiceAveragePriceOfAProductItPushesFirst() {
            using var env = new Env();
            // The StandIn gives 5.75 as the average price of KRAFT.
            env.Peltezo.SetPpp("KRAFT", 5.75m);

            var result = Start.Run("Peltezo.ProductValue", "2");

            // The price is the last line the job prints.
            Assert.Equal("5.75", LastLine(result));
            // A product record exists and its guid is stored, so the job pushed the product before
            // asking its price.
            Assert.Equal((string)env.Received("product")["guid"], env.Guid("Products", 2));
        }

        [DbFact]
        public void PurchaseOrderIsPushedWithItsSupplierAndProducts() {
            using var env = new Env(PurchaseOrder);
            Assert.Equal(0, Start.Run("Peltezo.PurchaseOrder", "1").ExitCode);

            var order = env.Received("purchase-order");
            var line = order["purchaseOrderLines"][0];
            // The supplier must be pushed too, since its stored guid is the providerGuid. EA is
            // the ExternalCode of deposit 2, the order's deposit.
            Assert.Equal((env.Guid("Suppliers", 1), "OC-1", "EA"), ((string)order["providerGuid"], (string)order["jalvovikDocumentNumber"], (string)order["warehouseDestCode"]));
            // Quantity and price are the order row's invoice quantity 5000 and invoice value 0.8.
            Assert.Equal((env.Guid("Products", 2), 5000m, 0.8m), ((string)line["productGuid"], (decimal)line["quantity"], (decimal)line["priceUnit"]));
            Assert.Equal((string)order["guid"], env.Guid("PurchaseOrders", 1));
        }

        [DbFact]
        public void ImportInboundsSavesTheReceptionsOfThePushedOrdersAndConfirmsThem() {
            using var env = new Env(PurchaseOrder);
            // The order is pushed first so the service holds receptions under OC-1.
            Start.Run("Peltezo.PurchaseOrder", "1");
            env.Peltezo.AddReception("OC-1", Reception("REC-1", "KRAFT", 4800));
            // BOX-1 is on no row of OC-1, so this reception is the one expected to fail.
            env.Peltezo.AddReception("OC-1", Reception("REC-2", "BOX-1", 10));

            var result = Start.Run("Peltezo.ImportInbounds", "1");
            var again = Start.Run("Peltezo.ImportInbounds", "1");

            Assert.Contains("OC-1 - Papeles del Sur - BOX-1 :linea pedido de compra inexistente", result.Error);
            // One transaction with one row is saved, for REC-1 only. It goes to deposit 2, the EA
            // warehouse, with a quantity of 4800 and a value of 0.8. The 0.05 pre-expense is the
            // currency unit cost of 0.85 minus the purchase price of 0.8. The row is saved
            // suspended.
            Assert.Equal("REC-1|1|2|4800|4800|0.8|0.05|1", env.Query("SELECT DocumentNumber || '|' || SupplierId || '|' || DepositId || '|' || InvoiceQuantity || '|' || MainQuantity || '|' || ValuePerUnit || '|' || PreExpensePerUnit || '|' || IsSuspended FROM ProductTransactions t JOIN ProductTransactionRows r ON r.ProductTransactionId = t.Id"));
            // Only the saved reception is confirmed, against the order's guid.
            Assert.Equal(new[] { $"purchase-order {env.Guid("PurchaseOrders", 1)} REC-1" }, env.Peltezo.Confirmations);
            Assert.Equal(0, again.ExitCode);
            // The second run exits 0 and saves nothing new.
            Assert.Equal("1", env.Query("SELECT COUNT(*) FROM ProductTransactions"));
        }

        [DbFact]
        public void ConfirmInboundConfirmsTheReceptionOfTheTransactionOnce() {
            // REC-1 already exists in the ERP, on purchase order row 1.
            using var env = new Env(PurchaseOrder + @"
INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId) VALUES (1, 1, 'REC-1', '2024-05-18', 2);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, ProductId, PurchaseOrderRowId, MainMeasureUnitId, MainQuantity) VALUES (1, 1, 2, 1, 1, 4800);");
            Start.Run("Peltezo.PurchaseOrder", "1");
            env.Peltezo.AddReception("OC-1", Reception("REC-1", "KRAFT", 4800));

            // The first run confirms and exits 0; the second exits 1 without a second
            // confirmation.
            Assert.Equal(0, Start.Run("Peltezo.ConfirmInbound", "1").ExitCode);
            Assert.Equal(1, Start.Run("Peltezo.ConfirmInbound", "1").ExitCode);
            Assert.Equal(new[] { $"purchase-order {env.Guid("PurchaseOrders", 1)} REC-1" }, env.Peltezo.Confirmations);
        }

        [DbFact]
        public void DispatchOrderSendsOneLinePerLotOfItsPallets() {
            using var env = new Env(DispatchNote);
            // Sku resolves guids only through product records the StandIn received, so the
            // expected SKUs show the job pushed both products.
            Assert.Equal(0, Start.Run("Peltezo.DispatchOrder", "3").ExitCode);

            var order = env.Received("dispatch-order");
            Assert.Equal((env.Guid("Customers", 1), "DDT-1"), ((string)order["customerGuid"], (string)order["jalvovikRemissionNote"]));
            // Pallets 1 and 2 come from production order rows 0 and 1 of order 7001, giving lots
            // 7001.01 (300) and 7001.02 (200). The price is 1.25 × 6.96 = 8.7. KRAFT has no
            // pallets and no lot, hence the double space, and 0.9 × 6.96 = 6.264.
            Assert.Equal(new[] { "BOX-1 7001.01 300 8.7", "BOX-1 7001.02 200 8.7", "KRAFT  50 6.264" },
                order["lines"].AsArray().Select(x => $"{Sku(env, x)} {x["lotName"]} {Text(x["quantity"])} {Text(x["priceTransactionCurrency"])}"));
            // The guid is kept on the transaction, DDT-1 being id 3.
            Assert.Equal((string)order["guid"], env.Guid("ProductTransactions", 3));
        }

        [DbFact]
        public void DispatchOrderReturnsConfirmTheReturnsAndMarkTheirNotesPrinted() {
            // DDT-2 is never pushed, so it has no stored guid.
            using var env = new Env(DispatchNote + "INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId) VALUES (4, 2, 'DDT-2', '2024-05-26', 1);");
            env.Db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed", 21);
            Start.Run("Peltezo.DispatchOrder", "3");
            // DDT-1 is known to the service by its guid, DDT-2 (never pushed) only by its remission note.
            var returns = new[] { "DDT-1", "DDT-2" }.Select(x => env.Peltezo.AddReturn("Corrugado", new JsonObject { ["jalvovikRemissionNote"] = x })).ToList();

            Assert.Equal(0, Start.Run("Peltezo.DispatchOrderReturns").ExitCode);
            // Both notes, matched by guid or by remission note, move to the Printed state 21.
            Assert.Equal("21|21", env.Query("SELECT group_concat(StateId, '|') FROM ProductTransactions WHERE Id IN (3, 4)"));
            Assert.Equal(returns.Select(x => "return Corrugado " + x), env.Peltezo.Confirmations);
        }

        [DbFact]
        public void DispatchOrderReturnsReportEveryUnmatchedReturnAndConfirmNothing() {
            using var env = new Env(DispatchNote);
            env.Db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:Printed", 21);
            Start.Run("Peltezo.DispatchOrder", "3");
            // DDT-1 matches, but DDT-8 does not exist.
            env.Peltezo.AddReturn("Corrugado", new JsonObject { ["jalvovikRemissionNote"] = "DDT-1" });
            env.Peltezo.AddReturn("Corrugado", new JsonObject { ["jalvovikRemissionNote"] = "DDT-8" });
            // The guid belongs to no pushed record.
            env.Peltezo.AddReturn("Corrugado", new JsonObject { ["dispatchOrderGuid"] = "5f0e1a7c-0000-4000-8000-000000000009" });

            var result = Start.Run("Peltezo.DispatchOrderReturns");

            Assert.Equal(1, result.ExitCode);
            // Two error lines start with GetIdFromGuid:, and the unknown guid is named.
            Assert.Equal(2, result.Error.Split('\n').Count(x => x.StartsWith("GetIdFromGuid:")));
            Assert.Contains("5f0e1a7c-0000-4000-8000-000000000009", result.Error);
            Assert.Empty(env.Peltezo.Confirmations);
            // DDT-1 matched, yet it is neither confirmed nor moved to Printed: a single unmatched
            // return stops every confirmation.
            Assert.Equal("", env.Query("SELECT ifnull(StateId, '') FROM ProductTransactions WHERE Id = 3"));
        }

        [DbFact]
        public void WareHouseTransferOrderSendsTheMainQuantityOfEachLot() {
            // TR-1 moves 200 boxes of production order row 1 from LPZ (deposit 1) to EA (deposit
            // 2). It has no price, so the lot 7001.01 ends the line.
            var products = Movement("Peltezo.WareHouseTransferOrder", 5, "warehouse-transfer-order", "products", x => $"{x["warehouseSrcCode"]}>{x["warehouseDestCode"]}");
            Assert.Equal(new[] { "LPZ>EA BOX-1 200 7001.01" }, products);
        }

        [DbFact]
        public void GenericIngressPricesAtTheInvoiceValueInBolivianos() {
            var lines = Movement("Peltezo.GenericIngress", 6, "generic-ingress", "lines", x => (string)x["warehouseCode"]);
            // The invoice value 0.8 × 6.96 = 5.568.
            Assert.Equal(new[] { "EA KRAFT 120 5.568" }, lines);
        }

        [DbFact]
        public void GenericEgressSendsTheInvoiceQuantityAndValue() {
            var lines = Movement("Peltezo.GenericEgress", 7, "generic-egress", "lines", x => (string)x["warehouseCode"]);
            // The value 0.8 is sent as stored, not multiplied by 6.96 as in the ingress.
            Assert.Equal(new[] { "EA KRAFT 30 0.8" }, lines);
        }

        [DbFact]
        public void ConsumeEgressSendsOneLinePerProductWithTheConsumedQuantity() {
            var lines = Movement("Peltezo.ConsumeEgress", 8, "consume-egress", "lines", x => (string)x["warehouseCode"]);
            // CON-1's two rows of 40 and 10 become one line of 50. The negative alternative
            // quantities don't make the line negative. With no price or lot, the trailing space is
            // trimmed.
            Assert.Equal(new[] { "EA KRAFT 50" }, lines);
        }

        [DbFact]
        public void ScrapIngressSendsTheMainQuantityAtItsValue() {
            var lines = Movement("Peltezo.ScrapIngress", 9, "scrap-ingress", "lines", x => (string)x["warehouseCode"]);
            // The 0.5 is the row's ValuePerUnit, not an invoice value.
            Assert.Equal(new[] { "EA KRAFT 15 0.5" }, lines);
        }

        [DbFact]
        public void SpecialOrderSendsTheSalesOrderRowAsLot() {
            var lines = Movement("Peltezo.SpecialOrder", 10, "special-order", "lines", x => (string)x["warehouseCode"]);
            // The row's delivery leads to sales order row 0 of order 5001, giving lot 5001.01.
            Assert.Equal(new[] { "LPZ BOX-1 100 5001.01" }, lines);
        }

        [DbFact]
        public void StockSendsTheDepositStockPerProductionOrderRowAtTheDate() {
            // PR-1 produces 1000 boxes on production order row 1 and 600 on row 2. Row 2 carries
            // DisableSyncStockWithPeltezo true.
            using var env = new Env(DispatchNote + Movements + @"
INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId) VALUES (2, 1, 'PR-1', '2024-05-10', 1);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, ProductId, ProductionOrderRowId, MainMeasureUnitId, MainQuantity) VALUES (2, 2, 1, 1, 2, 1000), (12, 2, 1, 2, 2, 600);
INSERT INTO Tables (Name) VALUES ('ProductionOrderRows');
INSERT INTO AdditionalFieldDefinitions (Id, Name, TableId) SELECT 9, 'DisableSyncStockWithPeltezo', Id FROM Tables WHERE Name = 'ProductionOrderRows';
INSERT INTO AdditionalFields (AdditionalFieldDefinitionId, RecordId, Value) VALUES (9, 2, 'true');");
            // Both products are pushed first so the stock lines carry known product guids.
            Start.Run("Peltezo.Product", "1");
            Start.Run("Peltezo.Product", "2");

            Assert.Equal(0, Start.Run("Peltezo.Stock", "2", "2024-05-27").ExitCode);
            Assert.Equal(0, Start.Run("Peltezo.Stock", "1", "2024-05-25").ExitCode);

            // Stock records are kept in run order: deposit 2 first, then deposit 1.
            var stocks = env.Peltezo.Records("stock");
            // Deposit 2 on the 27th: 120 in, 30 out, 50 consumed (the scrap is of the 28th). Deposit 1 on the 25th: the dispatch
            // (no production-order row), then the production of row 1; row 2 is kept out of the sync.
            Assert.Equal(new[] { "EA KRAFT 40 ", "LPZ BOX-1 -500 ", "LPZ KRAFT -50 ", "LPZ BOX-1 1000 7001" },
                stocks.SelectMany(s => s["lines"].AsArray().Select(x => $"{s["warehouseCode"]} {Sku(env, x)} {Text(x["quantity"])} {x["lotName"]}")));
            // The stock guid is stored on the deposit.
            Assert.Equal(((string)stocks[0]["guid"], (string)stocks[1]["guid"]), (env.Guid("Deposits", 2), env.Guid("Deposits", 1)));
        }

        [DbFact]
        public void ProductionOrderRowDeclaresEachRowOfTheJobWithItsOwnExpenses() {
            // Packaging: the set SET-1 (row 1, 500 pieces on two suspended pallets) is made of CAJA-A and CAJA-B, rows 3 and 4 of
            // job 1, printed on IMP and cut two-up on TRQ together, then glued apart on PEGA and PEGB.
            using var env = new Env(@"
INSERT INTO SettingCategories (Name) VALUES ('DR');
INSERT INTO Settings (SettingCategoryId, Name, Value) SELECT Id, 'PalletStatusProductionTransactionTypeCode', 'PROD' FROM SettingCategories WHERE Name = 'DR';
INSERT INTO Tables (Name) VALUES ('ProductionOrderRows');
INSERT INTO TransactionTypes (Id, Code, InventoryEffectType) VALUES (4, 'PROD', 1);
INSERT INTO Qualities (Id, Code) VALUES (1, 'MICRO');
INSERT INTO Materials (Id, ProductTypeId) VALUES (3, 3), (4, 4), (5, 5);
INSERT INTO ProductGroups (Id, Code, Description, MaterialId) VALUES (3, 'TI', 'Tintas', 3), (4, 'PL', 'Pliegos', 4), (5, 'AD', 'Adhesivos', 5);
INSERT INTO Products (Id, Code, Description1, ProductGroupId, MainMeasureUnitId, AlternativeMeasureUnitId, Dimension1, Dimension2, StandardPriceD) VALUES
  (3, 'SET-1', 'Set', 1, 2, 2, 0, 0, NULL), (4, 'CAJA-A', 'Caja A', 1, 2, 2, 0, 0, NULL), (5, 'CAJA-B', 'Caja B', 1, 2, 2, 0, 0, NULL),
  (6, 'PLI-A', 'Pliego A', 4, 2, 3, 1000, 800, NULL), (7, 'TINTA', 'Tinta azul', 3, 1, 1, 0, 0, 2.5), (8, 'COLA', 'Cola', 5, 1, 1, 0, 0, 3);
INSERT INTO Machines (Id, Code, MachineGroupId, Speed, SetUpTime) VALUES (1, 'IMP', 20, 2500, 30), (2, 'TRQ', 20, 1250, 0), (3, 'PEGA', 20, 5000, 0), (4, 'PEGB', 20, 2500, 15);
INSERT INTO Boms (Id, CreatedAt, CustomerId, ProductId) VALUES (4, '2024-01-01', 1, 4), (5, '2024-01-01', 1, 5);
INSERT INTO BomDetails (Id, ProductId, ProductionQualityId, ProductionQualityProductId) VALUES (4, 4, 1, 6), (5, 5, 1, 6);
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence, NumberIn, NumberOut) VALUES (1, 4, 1, 1, 1, 1), (2, 4, 2, 2, 1, 2), (3, 4, 3, 3, 1, 1), (4, 5, 1, 1, 1, 1), (5, 5, 2, 2, 1, 2), (6, 5, 4, 3, 1, 1);
INSERT INTO BomComponents (BomId, BomRoutingId, ProductId) VALUES (4, 1, 4), (4, 2, 4), (4, 3, 4), (5, 4, 5), (5, 5, 5), (5, 6, 5);
INSERT INTO MultiBoms (Id, ProductId) VALUES (1, 3);
INSERT INTO MultiBomComponents (MultiBomId, BomId, Ratio) VALUES (1, 4, 1), (1, 5, 1);
INSERT INTO Orders (Id, CreatedAt, Date, CustomerId, DocumentNumber, MultiBomId) VALUES (3, '2024-05-02', '2024-05-02', 1, '7002', 1);
INSERT INTO ProductionOrderRows (Id, ProductionOrderId, RowNumber, ProductId, ProductionDate, Quantity, JobNumber) VALUES
  (3, 3, 0, 3, '2024-05-10', 1000, 0), (4, 3, 1, 4, '2024-05-10', 1000, 1), (5, 3, 2, 5, '2024-05-10', 1000, 1);
INSERT INTO Requirements (ProductionOrderRowId, ProductId, MainQuantity) VALUES (4, 7, 4), (4, 8, 10), (5, 8, 6);
INSERT INTO ProductTransactions (Id, TransactionTypeId, DocumentNumber, DocumentDate, DepositId, MachineId) VALUES (20, 4, '1', '2024-05-10', 1, 4);
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, ProductId, ProductionOrderRowId, MainMeasureUnitId, MainQuantity, IsSuspended) VALUES (20, 20, 3, 3, 2, 500, 1);
INSERT INTO Pallets (Id, ProductId, ProductionOrderRowId, Quantity, InboundProductTransactionRowId) VALUES (11, 3, 3, 300, 20), (12, 3, 3, 200, 20);", "Jalvovik_LPSA");
            // The colour and printed-sheet product types are set to 3 and 4, matching the material
            // types of the ink and sheet groups.
            env.Db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color", 3);
            env.Db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:PrintedSheet", 4);
            env.Db.Setting("Advanced.ComboBoxItemsIds.ProductTransactionStates:SentForAccounting", 22);
            // Runs after the settings, so the database copy the job will use already holds them.
            env.Select();

            var result = Start.Run("Peltezo.ProductionOrderRow", "3");

            // The job's error output becomes the failure message.
            Assert.True(result.ExitCode == 0, result.Error);
            var order = env.Received("production-order");
            // 500 sets take 250 two-up sheets of the 500 planned: ratio 0.5. Ink 4 kg x 0.5 x 2.5 x 6.96; glue 10 (CAJA-A) and
            // 6 (CAJA-B) kg x 0.5 x 3 x 6.96; minutes: the run at speed plus the setup, the shared machines on the first row only.
            Assert.Equal(new[] { "PLI-A 200", "PKG-TINTA 34.8", "PKG-ADH 104.4", "PKG-IMP-MOD 36", "PKG-TRQ-MOD 12", "PKG-PEGA-MOD 6", "PKG-ADH 62.64", "PKG-PEGB-MOD 27" },
                order["expenseLines"].AsArray().Where(x => !((string)x["sku"]).EndsWith("-CVI") && !((string)x["sku"]).EndsWith("-DEP")).Select(x => $"{x["sku"]} {Text(x["quantity"])}"));
            // The lot 7002.01 is order 7002 with RowNumber 0.
            Assert.Equal("SET-1 7002.01 500", $"{Sku(env, order["producedLines"][0])} {order["producedLines"][0]["lotName"]} {Text(order["producedLines"][0]["quantity"])}");
            int row = int.Parse(env.Query("SELECT InboundProductTransactionRowId FROM Pallets WHERE Id = 11"));
            // Both pallets, first on row 20, now point to one new inbound row. That row is not
            // suspended, and its transaction is in the SentForAccounting state 22.
            Assert.Equal($"{row}|{row}|0|22", env.Query("SELECT group_concat(p.InboundProductTransactionRowId, '|') || '|' || r.IsSuspended || '|' || t.StateId FROM Pallets p JOIN ProductTransactionRows r ON r.Id = p.InboundProductTransactionRowId JOIN ProductTransactions t ON t.Id = r.ProductTransactionId"));
            // The guid is kept on the transaction row, not on the transaction.
            Assert.Equal((string)order["guid"], env.Guid("ProductTransactionRows", row));
        }

        /// <summary>Pushes one stock movement through its job; its lines as "[header] sku quantity [price or lot]".</summary>
        private static string[] Movement(string job, int id, string kind, string lines, Func<JsonObject, string> header) {
            // A fresh Env per call, with the dispatch note and all movements loaded.
            using var env = new Env(DispatchNote + Movements);
            Assert.Equal(0, Start.Run(job, id.ToString()).ExitCode);
            var received = env.Received(kind);
            Assert.Equal((string)received["guid"], env.Guid("ProductTransactions", id));
            // A price, when present, wins over the lot. TrimEnd drops the trailing space when
            // neither is there.
            return received[lines].AsArray().Select(x => $"{header(received)} {Sku(env, x)} {Text(x["quantity"])} {Text(x["priceUnit"] ?? x["lotName"])}".TrimEnd()).ToArray();
        }

        /// <summary>A number without its trailing zeros, or the text.</summary>
        private static string Text(JsonNode node) => node is JsonValue value && value.TryGetValue(out decimal number) ? number.ToString("0.#####", CultureInfo.InvariantCulture) : (string)node;

        /// <summary>What the job printed last (the stand-in prints what it keeps on the same output).</summary>
        private static string LastLine(Start.Result result) => result.Output.Trim().Split('\n').Last().Trim();

        /// <summary>
        /// A guid with no pushed product gives null, which prints as empty.
        /// </summary>
        private static string Sku(Env env, JsonNode line) => (string)env.Peltezo.Records("product").FirstOrDefault(x => (string)x["guid"] == (string)line["productGuid"])?["sku"];

        /// <summary>
        /// One line per reception, always to warehouse EA at a fixed time. The 0.85 cost sits above
        /// the 0.8 price.
        /// </summary>
        private static JsonObject Reception(string name, string sku, decimal quantity) => new JsonObject {
            ["name"] = name, ["receptionDatetime"] = "2024-05-18T10:30:00", ["receptionWarehouseCode"] = "EA",
            ["receptionListLines"] = new JsonArray(new JsonObject { ["sku"] = sku, ["receivedQuantity"] = quantity, ["purchasePriceUnit"] = 0.8m, ["purchaseOrderCurrencyUnitCost"] = 0.85m })
        };

        /// <summary>A database with the base rows (and the test's), settings pointing at a running stand-in, and a user of it.
        /// A database name (company) other than the default is a copy of the file under that name, selected by Select().</summary>
        private sealed class Env : IDisposable
        {
            public readonly TestDatabase Db = new TestDatabase();
            /// <summary>
            /// Port 0 lets the StandIn pick a free port, exposed as BaseUrl.
            /// </summary>
            public readonly StandIn StandIn = StandIn.Start(0);
            private readonly string _company;
            /// <summary>
            /// Starts as the test file's connection and changes when Select switches to a copy.
            /// Query and Dispose both follow it.
            /// </summary>
            private string _connectionString;

            public Env(string sql = null, string company = null) {
                _company = company;
                _connectionString = Db.ConnectionString;
                Db.Setting("CyroNor.Peltezo.Domain", StandIn.BaseUrl + "/peltezo");
                Db.Setting("CyroNor.Peltezo.Username", "erp");
                Db.Setting("CyroNor.Peltezo.Password", "secret");
                Db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:FinishedGood", 1);
                // Base and the test's SQL run as one batch, so the test's rows can refer to Base
                // ids.
                Db.Sql(Base + sql);
                // The user matches the Username and Password settings, so the job can sign in.
                Peltezo.AddUser("erp", "secret");
            }

            public PeltezoService Peltezo => StandIn.Service<PeltezoService>();

            /// <summary>Selects the copy of the database named as the company.</summary>
            public void Select() {
                // Pooled connections to the test file are closed before it is copied.
                SQLiteConnection.ClearAllPools();
                // The copy is named by the company plus a Guid, beside the test file, so runs
                // never collide.
                string path = Path.Combine(Path.GetDirectoryName(Db.Path), $"{_company}-{System.Guid.NewGuid():N}.db");
                File.Copy(Db.Path, path);
                // The jobs run against the copy; Query reads the copy too.
                DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString = _connectionString = $"Data Source={path}";
            }

            /// <summary>
            /// Fails the test when the service got no record of that kind, or more than one.
            /// </summary>
            public JsonObject Received(string kind) => Peltezo.Records(kind).Single();

            /// <summary>
            /// Without a stored guid, ExecuteScalar yields null and the result is an empty string.
            /// </summary>
            public string Guid(string table, int id) => Query($"SELECT f.Value FROM AdditionalFields f JOIN AdditionalFieldDefinitions d ON d.Id = f.AdditionalFieldDefinitionId JOIN Tables t ON t.Id = d.TableId WHERE d.Name = 'PeltezoGuid' AND t.Name = '{table}' AND f.RecordId = {id}");

            public string Query(string sql) {
                using (var connection = new SQLiteConnection(_connectionString)) {
                    connection.Open();
                    using (var command = connection.CreateCommand()) {
                        command.CommandText = sql;
                        // Invariant culture keeps decimals such as 0.05 with a point.
                        return Convert.ToString(command.ExecuteScalar(), System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            public void Dispose() {
                // The StandIn stops first, then the test database is disposed.
                StandIn.Dispose();
                Db.Dispose();
                // The copy is deleted only when Select made one; its path is the connection string
                // without the Data Source= prefix.
                if (_connectionString != Db.ConnectionString) File.Delete(_connectionString.Substring("Data Source=".Length));
            }
        }
    }
}
