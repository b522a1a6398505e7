/*
 * Runs the Odoo.GetOrders job against a staging store of order requests and a TestDatabase of
 * customers, BOMs and lookups, then checks both sides. Locally it checks the orders, production
 * rows and sales row that were written. In staging it checks the read and processed flags, the
 * processed rows and the error messages written back. The staging address reaches the job only
 * through the CyroNor.Odoo.Server setting.
 */
using System.Linq;
using Xunit;

namespace CyroNor.Tests
{
    public class OdooTests
    {
        [DbFact]
        public void GetOrdersBuildsTheRequestedRowsAndMarksEachRequest() {
            // 1: production and sales rows; 2: a roll-cut BOM to produce, in rolls of 2000 m² at 140 g/m² (280 kg);
            // 3: nothing it names exists; 4: a roll-cut BOM whose paper has no grammage.
            using var staging = new StandInDatabase(@"
CREATE TABLE OrdersRequests (Id INT, CustomerCode VARCHAR(20), ProductCode VARCHAR(50), CurrencyCode VARCHAR(10), Price DECIMAL(18,4), Quantity INT, ShippingDate DATETIME,
    toProduce INT, DestinationId INT, UnderTolerancePercent INT, OverTolerancePercent INT, ToleranceType INT, OrderType INT, IsRead BIT NOT NULL DEFAULT 0, IsProcessed BIT NOT NULL DEFAULT 0);
CREATE TABLE OrdersRequestsErrors (OrderRequestId INT, Message VARCHAR(50));
CREATE TABLE OrdersRequestsProcessed (OrderRequestId INT, InsertedOrderId INT, InsertedProductionOrderRowId INT, InsertedSalesOrderRowId INT, InsertedOrderFullName VARCHAR(100));
INSERT INTO OrdersRequests (Id, CustomerCode, ProductCode, CurrencyCode, Price, Quantity, ShippingDate, toProduce, DestinationId, OrderType) VALUES
    (1, '1', 'BOX-A', 'EUR', 0.45, 2000, '2025-04-10', 1, 3, 0), (2, '1', 'ROLL-K', 'EUR', 0.9, 1000, '2025-04-12', 0, 3, 1),
    (3, '9', 'NOPE', 'EUR', 1, 10, '2025-04-12', 0, 77, 2), (4, '1', 'ROLL-X', 'EUR', 1, 10, '2025-04-12', 0, 3, 1);");
            using var db = new TestDatabase();
            db.Setting("CyroNor.Odoo.Server", staging.Address);
            // Request 1 becomes an order of type 42, and the roll-cut request 2 an order of type
            // 41.
            db.Setting("Advanced.ComboBoxItemsIds.OrderTypes:RollCut", 41);
            db.Setting("Advanced.ComboBoxItemsIds.OrderTypes:FoldingCartonBoxes", 42);
            // Counter 128 numbers the orders: prefix OV and 42 padded to five digits give OV00042,
            // then OV00043, and each order's full name in staging adds .01.
            db.Sql(@"INSERT INTO Customers (Id, CurrencyId) VALUES (1, 1); INSERT INTO Destinations (Id) VALUES (3);
INSERT INTO ExchangeRates (CurrencyId, Date, ExchangeRateValue) VALUES (1, '2025-03-01', 1.2), (1, '2025-01-01', 1.1);
INSERT INTO DeliveryModes (Id, IsDefault) VALUES (1, 0), (2, 1); INSERT INTO Counters (Id, Prefix, NextAvailableNumber, Padding) VALUES (128, 'OV', 42, 5);
INSERT INTO MeasureUnits (Id, Type) VALUES (1, 1), (2, 7);
INSERT INTO Products (Id, MainMeasureUnitId, Grammage) VALUES (201, 1, NULL), (301, 2, NULL), (302, 2, NULL), (101, 2, 140), (102, 2, NULL);
INSERT INTO Machines (Id) VALUES (1), (2);
INSERT INTO Boms (Id, Code, CreatedAt, ProductId, Type) VALUES (1, 'BOX-A', '2024-01-01', 201, 1), (2, 'ROLL-K', '2024-01-01', 301, 5), (3, 'ROLL-X', '2024-01-01', 302, 5);
INSERT INTO BomDetails (Id, SheetLength, M2Unit, ProductionQualityProductId) VALUES (1, 1200, 0.5, NULL), (2, 0, 2000, 101), (3, 0, 2000, 102);
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence, NumberOut) VALUES (1, 1, 1, 1, 1), (2, 1, 2, 2, 2);
INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (1, 1), (1, 2);");

            var result = Start.Run("Odoo.GetOrders");

            Assert.Equal(0, result.ExitCode);
            using var dbContext = db.Context();
            // ToList brings the rows into memory before the strings are formatted.
            Assert.Equal(new[] { "OV00042:42", "OV00043:41" }, dbContext.Orders.OrderBy(x => x.Id).ToList().Select(x => $"{x.DocumentNumber}:{x.TypeId}"));
            // The box row copies both routings of BOM 1 and is flagged to sync; the roll-cut row
            // has no routings and is not flagged.
            Assert.Equal(new[] { "2000:2000:True:2", "1000:4:False:0" }, dbContext.ProductionOrderRows.OrderBy(x => x.Id).ToList()
                .Select(x => $"{x.Quantity:0}:{x.ProductionQuantity:0}:{x.ShouldSync}:{x.ProductionOrderRowRoutings.Count}"));
            // The newest rate of the customer's currency, and the default delivery mode.
            var salesRow = dbContext.SalesOrderRows.Include("Deliveries").Single();
            Assert.Equal((1.2m, 2), (salesRow.ExchangeRateValue, salesRow.Deliveries.Single().DeliveryModeId));
            Assert.Equal(2, dbContext.SyncDataLogEntries.Count());
            // All four requests are read, but only 1 and 2 are processed; the failing ones stay
            // unprocessed.
            Assert.Equal(new[] { "1|1|1", "2|1|1", "3|1|0", "4|1|0" }, staging.Rows("SELECT Id, IsRead, IsProcessed FROM OrdersRequests ORDER BY Id"));
            Assert.Equal(new[] { "1|OV00042.01", "2|OV00043.01" }, staging.Rows("SELECT OrderRequestId, InsertedOrderFullName FROM OrdersRequestsProcessed"));
            // Request 3 is reported first for its customer code 9, and request 4 for paper product
            // 102, which has no grammage; StartsWith leaves room for the text that follows.
            var errors = staging.Rows("SELECT OrderRequestId || ': ' || Message FROM OrdersRequestsErrors ORDER BY OrderRequestId");
            Assert.StartsWith("3: Customer 9 not found;", errors[0]);
            Assert.StartsWith("4: Roll Unit Kg is equal to 0", errors[1]);
        }
    }
}
