using Xunit;

namespace CyroNor.Tests
{
    /// <summary>ZENRORIX's database is reached through OLE DB, which works on Windows only: the jobs run up to that call.</summary>
    public class ZENRORIXTests
    {
        // Order 1 makes a box whose BOM prints with an ink (and glues); its row reserves the ink twice and the glue once.
        // Order 2's box is only glued. Routing status 1 is a top-level one of order 1's row, 2 one of its children.
        private static TestDatabase InkDatabase() {
            var db = new TestDatabase();
            db.Setting("CyroNor.ZENRORIX.IsConnected", "true");
            db.Setting("CyroNor.ZENRORIX.DBConnectionString", "Provider=SQLOLEDB;Data Source=inks");
            db.Setting("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color", 60);
            db.Sql(@"INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 60), (2, 61); INSERT INTO ProductGroups (Id, MaterialId) VALUES (1, 1), (2, 2);
INSERT INTO Products (Id, Code, ProductGroupId) VALUES (201, 'BOX-A', NULL), (202, 'BOX-B', NULL), (501, 'INK-RED', 1), (502, 'GLUE', 2);
INSERT INTO Machines (Id, Code) VALUES (1, 'FLEXO'), (2, 'GLUER');
INSERT INTO Boms (Id, CreatedAt, ProductId) VALUES (1, '2024-01-01', 201), (2, '2024-01-01', 202);
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence) VALUES (1, 1, 1, 1), (2, 1, 2, 2), (3, 2, 2, 1);
INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (1, 1), (1, 2), (2, 3);
INSERT INTO BomRoutingMaterials (BomRoutingId, ProductId) VALUES (1, 501), (2, 502), (3, 502);
INSERT INTO Orders (Id, DocumentNumber, Date, CreatedAt) VALUES (1, 'OV42', '2025-04-01', '2025-04-01'), (2, 'OV43', '2025-04-01', '2025-04-01');
INSERT INTO ProductionOrderRows (Id, ProductionOrderId, ProductId, ProductionDate) VALUES (1, 1, 201, '2025-04-10'), (2, 2, 202, '2025-04-10');
INSERT INTO ReservationRows (ProductionOrderRowId, ProductId, MainQuantity) VALUES (1, 501, 2.5), (1, 501, 1.25), (1, 502, 4), (2, 502, 1);
INSERT INTO ProductionOrderRowRoutingStatus (Id, ProductionOrderRowId, MachineId, FatherProductionOrderRowRoutingStatusId, StartTime, EndTime, TimeStamp) VALUES
    (1, 1, 1, NULL, '2025-04-10', '2025-04-10', '2025-04-10'), (2, 1, 1, 1, '2025-04-10', '2025-04-10', '2025-04-10');");
            return db;
        }

        [DbFact]
        public void SendInksSendsOnlyTheInkReservationsOfRowsThatPrint() {
            using var db = InkDatabase();

            var withInks = Start.Run("ZENRORIX.SendInks", "1");
            var withoutInks = Start.Run("ZENRORIX.SendInks", "2");

            Assert.Equal(1, withInks.ExitCode);
            Assert.Contains("IMPOSSIBILE SALVARE INFORMAZIONI SU ZENRORIX", withInks.Error);
            Assert.Equal((0, "Inks sent"), (withoutInks.ExitCode, withoutInks.Output.Trim()));
        }

        [DbFact]
        public void InkStatusIsAskedForTopLevelRoutingStatusesOnly() {
            using var db = InkDatabase();

            var topLevel = Start.Run("ZENRORIX.InkStatus", "1");
            var child = Start.Run("ZENRORIX.InkStatus", "2");

            // The machine database's errors are not reported: an unreachable one gives no statuses.
            Assert.Equal((0, "0 ink statuses"), (topLevel.ExitCode, topLevel.Output.Trim()));
            Assert.Equal((1, ": RIGA PRODUZIONE INESITENTE"), (child.ExitCode, child.Error.Trim()));
        }
    }
}
