/*
 * Tests of the VelbeNor input side: the XML order message, fixed-width text records, the PcTopp
 * Otdata file, and the map engine that fills the XML from the database model. Database seeds one
 * order with a production row, its routing on machine MC1 and a bill of materials. When given a
 * folder, it also turns PcTopp on with that folder as its output. Each job prints the path of the
 * file it wrote, and the tests read that file back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CyroNor.VelbeNor.In.Processors;
using Xunit;
using Map = CyroNor.VelbeNor.In.Classes.XML.InputMaps;
using Xml = CyroNor.VelbeNor.In.Classes.XML;

namespace CyroNor.Tests
{
    public class VelbeNorInTests
    {
        /// <summary>Order 1001, its first row (a box) on machine MC1, sold to C1 of Milano; PcTopp writes to a folder of the test.</summary>
        private static TestDatabase Database(string outPath = null) {
            var db = new TestDatabase();
            db.Sql(@"
INSERT INTO Cities (Id, Name) VALUES (1, 'Milano');
INSERT INTO Customers (Id, Code, Name1, CityId, Cap, Address) VALUES (1, 'C1', 'Cartiera Rossi', 1, '20100', 'Via Roma 1');
INSERT INTO MeasureUnits (Id, Code) VALUES (1, 'PZ');
INSERT INTO Products (Id, Code, Description1, MainMeasureUnitId) VALUES (1, 'BOX-1', 'Box 40x30', 1);
INSERT INTO Orders (Id, DocumentNumber, CustomerId, CreatedAt, Date) VALUES (1, '1001', 1, '2024-03-01', '2024-03-01');
INSERT INTO SalesOrderRows (Id, SalesOrderId, RowNumber, ProductId, Quantity, ShippingDate) VALUES (1, 1, 0, 1, 1000, '2024-03-10');
INSERT INTO ProductionOrderRows (Id, ProductionOrderId, RowNumber, ProductId, Quantity, JobNumber, ProductionDate, CustomerReference)
  VALUES (1, 1, 0, 1, 1000, 1, '2024-03-01', 'PO-77');
INSERT INTO Machines (Id, Code, MachineGroupId) VALUES (1, 'MC1', 1);
INSERT INTO ProductionOrderRowRoutings (Id, ProductionOrderRowId, MachineId, Sequence, RoutingSequence, NumberIn, NumberOut) VALUES (1, 1, 1, 1, 1, 1, 2);
INSERT INTO FluteDefinitions (Id, Code, Flute) VALUES (1, 'BC', 'BC');
INSERT INTO Qualities (Id, Code, Type, FluteId, FluteDefinitionId) VALUES (1, 'BC150', 0, 1, 1);
INSERT INTO Boms (Id, ProductId, Code, CreatedAt) VALUES (1, 1, 'BOX-1', '2024-01-01');
INSERT INTO BomDetails (Id, ProductId, ProductionQualityId, SheetWidth, SheetLength) VALUES (1, 1, 1, 1200, 800);
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence, NumberIn, NumberOut, QuantityPerPallet) VALUES (1, 1, 1, 1, 1, 2, 500);
INSERT INTO BomComponents (BomId, BomRoutingId, ProductId) VALUES (1, 1, 1);");
            if (outPath != null) {
                db.Setting("CyroNor.PcTopp.IsConnected", "1");
                db.Setting("CyroNor.PcTopp.OutPath", outPath);
            }
            return db;
        }

        private static string Folder() {
            // A GUID makes a new, empty folder, so the files read back can only come from this
            // run.
            string path = Path.Combine(Path.GetTempPath(), $"pctopp-{Guid.NewGuid():N}");
            Directory.CreateDirectory(path);
            return path;
        }

        [DbFact]
        public void InputWritesTheOrderMessageOfAProductionOrderRow() {
            using var db = Database();

            // Asks for the Order message of production order row 1.
            var result = Start.Run("VelbeNor.Input", "Order", "1");

            Assert.Equal(0, result.ExitCode);
            // The job's output is the path of the XML file it wrote.
            using var file = File.OpenRead(result.Output.Trim());
            var order = ((Xml.DRDataTransfer)new XmlSerializer(typeof(Xml.DRDataTransfer)).Deserialize(file)).Order.Single();
            // The customer order number and the CustomerReference field both come from the row's
            // CustomerReference, PO-77.
            Assert.Equal(new[] { "0", "1001", "PO-77", "1000", "2024-03-01T00:00:00", "C1", "BOX-1" },
                new[] { order.Transaction, order.OrderNumber, order.CustomerOrderNumber, order.OrderedQuantity, order.DueDate, order.CustomerNumber, order.ArticleNumber });
            // One routing entry is expected for the single ProductionOrderRowRouting, with its
            // NumberIn 1 and NumberOut 2.
            Assert.Equal("MC1 1 2", string.Join(";", order.Routing.Select(x => $"{x.Code} {x.NumberIn} {x.NumberOut}")));
            Assert.Equal("CustomerReference=PO-77", string.Join(";", order.PersFields.Select(x => $"{x.FieldName}={x.FieldValue}")));
        }

        [DbFact]
        public void InputTextWritesFixedWidthRecordsToTheTempFolderOrToPcTopp() {
            using var db = Database();
            // Arguments are the record type, the file name, and one comma-separated record for
            // each line to write.
            var reservation = Start.Run("VelbeNor.InputText", "Reservation", "RES-1", "1001,01,2024-03-10,500");
            // The date 2024-03-10 is written as 10032024 and the quantity 500 as 0000500, within
            // space-padded fields.
            Assert.Equal("1001      01   ACQ   2100320240000500    ", File.ReadAllLines(reservation.Output.Trim()).Single());

            string folder = Folder();
            // These settings are added after the first run, and the next run picks them up, so
            // settings are read again on every run.
            db.Setting("CyroNor.PcTopp.IsConnected", "1");
            db.Setting("CyroNor.PcTopp.OutPath", folder);
            // Each record becomes one line: 2024-03-07T06:30 is written as 070320240630, 500 as
            // 000500, true as "X" and false as a space.
            var shipping = Start.Run("VelbeNor.InputText", "Shipping", "Ship/1", "1001,0,2024-03-07T06:30,500,true", "1002,12,2024-03-08T14:05,75,false");

            // The slash in "Ship/1" becomes an underscore in the file name.
            Assert.Equal(Path.Combine(folder, "Ship_1"), shipping.Output.Trim());
            Assert.Equal(new[] { "100100        070320240630000500X", "100212        080320241405000075 " }, File.ReadAllLines(Path.Combine(folder, "Ship_1")));
        }

        [DbFact]
        public void CreateFileAppendsTheOtdataRecordOfTheRow() {
            string folder = Folder();
            using var db = Database(folder);

            // Writes the Insert action for production order row 1.
            var result = Start.Run("PcTopp.CreateFile", "Insert", "1");

            Assert.Equal((0, $"Written: {Path.Combine(folder, "Otdata")}"), (result.ExitCode, result.Output.Trim()));
            string record = File.ReadAllLines(Path.Combine(folder, "Otdata")).Single();
            // Action, order, part, spec, due date, date code, customer, board grade (the flute), format code, width, length, quantities.
            Assert.Equal((2000, "11001      01  BOX-1     10032024 Cartiera Rossi          BC             1200 800  1000  1000"), (record.Length, record.Substring(0, 93)));
            // The machine segment holds the code MC1 padded to six characters, followed by
            // NumberOut 2 written as "02".
            Assert.Equal("MC1   02    ", record.Substring(record.IndexOf("MC1", StringComparison.Ordinal), 12));
        }

        [Fact]
        public void MapLeavesArePathsFormatsLiteralsAndLoops() {
            // Each map leaf is a text. It can be a dotted property path, a path with a format
            // after ':', a literal after '=', or a path that does not resolve. ForEach
            // "step:ProductionOrderRowRoutings" repeats its element once for each item, with
            // "step" naming the current item.
            var map = new Map.DRDataTransferOrder {
                OrderNumber = "Order.DocumentNumber",
                OrderedQuantity = "Quantity:0.0",
                Transaction = "=5",
                SalesAgent = "NoSuchProperty",
                Routing = new Map.DRDataTransferOrderRouting {
                    ForEach = "step:ProductionOrderRowRoutings",
                    TMachine = new[] { new Map.DRDataTransferOrderRoutingTMachine { Code = "step.Machine.Code", NumberOut = "step.NumberOut:00", NumberIn = "=1" } }
                }
            };
            var model = new ERP.Database.ProductionOrderRow { Order = new ERP.Database.Order { DocumentNumber = "1001" }, Quantity = 1234.5m };
            foreach (var code in new[] { "MC1", "MC2" }) model.ProductionOrderRowRoutings.Add(new ERP.Database.ProductionOrderRowRouting { Machine = new ERP.Database.Machine { Code = code }, NumberOut = 3 });

            // The map is applied to the model, and the result is the element named "Order".
            var order = (Xml.DRDataTransferOrder)DRInput.GenerateInputXML(map, model, "Order");

            // 1234.5 is formatted with "0.0" to "1234.5", "=5" gives the literal "5", and the
            // unknown property gives null rather than an error.
            Assert.Equal(new[] { "1001", "1234.5", "5", null }, new[] { order.OrderNumber, order.OrderedQuantity, order.Transaction, order.SalesAgent });
            // Two routings give two TMachine elements. NumberIn is the literal 1 each time, and
            // NumberOut 3 is formatted with "00" to "03".
            Assert.Equal("MC1 1 03;MC2 1 03", string.Join(";", order.Routing.Select(x => $"{x.Code} {x.NumberIn} {x.NumberOut}")));

            // A loop over an empty collection leaves the element out.
            model.ProductionOrderRowRoutings.Clear();
            Assert.Null(((Xml.DRDataTransferOrder)DRInput.GenerateInputXML(map, model, "Order")).Routing);
        }
    }
}
