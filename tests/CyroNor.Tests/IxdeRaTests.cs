/*
 * Checks the IxdeRa records against a database seeded with a customer, two products, a sales order
 * row, a purchase order row and a transaction with two rows. The record test parses transaction
 * rows into StockComponents_001 and a sales order row into ProductionPlanning_150, then reads
 * their Field properties. The job test checks that IxdeRa.Write parses its rows before failing,
 * and that ids with no data fail with a parse message.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CyroNor.IxdeRa.Records;
using ERP.Database;
using Xunit;

namespace CyroNor.Tests
{
    /// <summary>IxdeRa's exchange database is reached through OLE DB, which works on Windows only: the records are
    /// parsed and the jobs run up to that call.</summary>
    public class IxdeRaTests
    {
        private static TestDatabase ExchangeDatabase() {
            var db = new TestDatabase();
            db.Setting("CyroNor.IxdeRa.IsConnected", "true");
            db.Setting("CyroNor.IxdeRa.DBConnectionString", "Provider=SQLOLEDB;Data Source=ixdera");
            // Transaction row 1 is complete, with lot, price, purchase order row and expiry, while
            // row 2 leaves them all null to show the empty fields.
            db.Sql(@"INSERT INTO Customers (Id, Code) VALUES (1, 'C001'); INSERT INTO Products (Id, Code, Description1) VALUES (201, 'BOX-A', 'Box A'), (501, 'INK-RED', 'Red ink');
INSERT INTO Orders (Id, DocumentNumber, Date, CreatedAt, CustomerId) VALUES (1, 'OV42', '2025-04-01 09:30:00', '2025-04-01', 1);
INSERT INTO SalesOrderRows (Id, SalesOrderId, RowNumber, ProductId, Quantity, ShippingDate) VALUES (1, 1, 4, 201, 2000, '2025-04-20');
INSERT INTO PurchaseOrders (Id, DocumentNumber, DocumentDate) VALUES (7, 'PO7', '2025-03-01'); INSERT INTO PurchaseOrderRows (Id, PurchaseOrderId, RowNumber, DeliveryDate) VALUES (3, 7, 3, '2025-03-20');
INSERT INTO ProductTransactions (Id, DocumentDate) VALUES (9, '2025-03-21 10:30:00');
INSERT INTO ProductTransactionRows (Id, ProductTransactionId, ProductId, MainQuantity, SupplierLot, ValuePerUnit, PurchaseOrderRowId, ExpirationDate) VALUES
    (1, 9, 501, 2.5, 'LOT-1', 1234.5, 3, '2026-03-21'), (2, 9, 501, 1, NULL, NULL, NULL, NULL);");
            return db;
        }

        [DbFact]
        public void RecordsAreParsedFromTheirRowsIntoTheExchangeFields() {
            using var db = ExchangeDatabase();
            var culture = CultureInfo.CurrentCulture;
            // Number formats follow the current culture, so it is set to invariant here and
            // restored in finally even when an assertion fails.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try {
                var stock = StockComponents_001.Parse(new List<int> { 1, 2 }).Result;
                var planning = ProductionPlanning_150.ParseFromSalesOrder(new List<SalesOrderRow> { new SalesOrderRow { Id = 1 } }).Result.Single();

                // Field1 to Field11 are read by reflection. Quantity 2.5 becomes 2500, the price
                // keeps two decimals and a thousands separator, and the purchase order reference
                // joins the order number with its row padded to two digits.
                Assert.Equal(new[] { "INK-RED", "2500", "21032025103000", "LOT-1", "1,234.50", "PO7.03", "B", "", "Red ink", "", "21/03/2026" },
                    Enumerable.Range(1, 11).Select(i => (string)typeof(IxdeRa.IN_Table).GetProperty("Field" + i).GetValue(stock[0])));
                Assert.Equal(("1000", "", "", ""), (stock[1].Field2, stock[1].Field5, stock[1].Field6, stock[1].Field11));
                // The planning fields hold the order reference, the product code, the quantity
                // with two decimals, the order's date and time, and the customer code.
                Assert.Equal(("OV42.05", "BOX-A", "2000.00", "01042025093000", "C001"), (planning.Field1, planning.Field2, planning.Field3, planning.Field4, planning.Field5));
            }
            finally {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [DbFact]
        public void WriteParsesTheRowsBeforeItReachesTheExchangeDatabase() {
            using var db = ExchangeDatabase();

            // Ids 1 and 2 are the transaction rows for record type 001, while id 99 matches
            // nothing for type 150, so that run stops before the exchange database.
            var parsed = Start.Run("IxdeRa.Write", "001", "1,2");
            var nothing = Start.Run("IxdeRa.Write", "150", "99");

            Assert.Equal(1, parsed.ExitCode);
            Assert.DoesNotContain("Failed to parse", parsed.Error);
            Assert.Equal((1, "Failed to parse data from database"), (nothing.ExitCode, nothing.Error.Trim()));
        }
    }
}
