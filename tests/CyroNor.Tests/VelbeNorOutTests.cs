/*
 * Tests the processing of VelbeNor status files, XML under a DRDataTransferOut root, plus one
 * PcTopp fixed-width file, each against a database seeded by Base. Most tests write records
 * through Process, which runs ProcessorsManager.Process synchronously and returns the errors
 * report path. A null path means every record applied. Two tests go through Start.Run instead and
 * check the exit code and printed text. Each test then reads back pallets, transaction rows,
 * routing statuses or trips to check what each record kind changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CyroNor.VelbeNor.Out.Classes;
using CyroNor.VelbeNor.Out.Processors;
using Xunit;

namespace CyroNor.Tests
{
    public class VelbeNorOutTests
    {
        /// <summary>Order 1001 row 01 (a box, 1000 pieces) on machine MC1 after the corrugator COR, which makes the 1000 mm x
        /// 150 g/m² roll; deposit MAG (MC1's post-machine location 1, pre-machine 4; COR's 3) and its quality deposit QUA.</summary>
        private const string Base = @"
INSERT INTO SettingCategories (Id, Name) VALUES (1, 'DR'), (2, 'Advanced.ComboBoxItemsIds'), (3, 'Advanced.Serialization.VelbeNor');
INSERT INTO Settings (SettingCategoryId, Name, Value) VALUES
 (1, 'IsPalletStatusEnabled', '1'), (1, 'IsCombinationStatusEnabled', '1'), (1, 'IsRollStatusEnabled', '1'), (1, 'IsOrderStatusEnabled', '1'),
 (1, 'IsMachineLoadEnabled', '1'), (1, 'IsLoadingListStatusEnabled', '1'), (1, 'IsArticleStatusEnabled', '1'), (1, 'PalletStatusProductionTransactionTypeCode', 'PROD'),
 (1, 'PalletStatusLocation99TransactionTypeCode', 'CONS'), (1, 'CombinationStatusTransactionTypeCode', 'CORR'), (1, 'PalletStatusSplitInQuarantineTransactionTypeCode', 'SPLIT'),
 (2, 'ProductGroupProductTypes:FinishedGood', '10'), (2, 'ProductGroupProductTypes:PaperRoll', '11'), (2, 'VelbeNorOutputOrderStatus:Scheduled', '21'),
 (2, 'VelbeNorOutputOrderStatus:Produced', '22'), (2, 'DepositTypes:Internal', '30'), (2, 'DepositTypes:Quality', '31'), (2, 'DepositLocationTypes:FinishedGood', '40'),
 (2, 'DepositLocationTypes:PostMachine', '41'), (2, 'DepositLocationTypes:PreMachine', '42'), (2, 'MachineGroups:Corrugator', '50'), (2, 'TripStatus:Scheduled', '70'),
 (2, 'TripStatus:Picking', '71'), (2, 'MachineMaterialsMovementTreatments:CombinationStatus', '80'), (3, 'TransferToQualityDepositTransactionType', 'TRQ');
INSERT INTO ComboBoxes (Id, Description) VALUES (1, 'LocationTypes'), (2, 'MovementTreatments');
INSERT INTO ComboBoxItems (Id, ComboBoxId, Name, SortIndex) VALUES (41, 1, 'Post-Macchina', 1), (80, 2, 'CombinationStatus', 1), (82, 2, 'PalletStatus', 2);
INSERT INTO MeasureUnits (Id, Code) VALUES (1, 'PZ'), (2, 'KG');
INSERT INTO Materials (Id, ProductTypeId) VALUES (1, 10), (2, 11);
INSERT INTO ProductGroups (Id, Code, MaterialId, DecimalsNumber, IsUdcHandled) VALUES (1, 'BOX', 1, 0, 0), (2, 'ROLL', 2, 1, 1);
INSERT INTO Products (Id, Code, ProductGroupId, MainMeasureUnitId, Dimension1, Grammage) VALUES (1, 'BOX-1', 1, 1, NULL, NULL), (2, 'ROLL-1', 2, 2, 1000, 150);
INSERT INTO Orders (Id, DocumentNumber, CustomerId, CreatedAt, Date) VALUES (1, '1001', 1, '2024-03-01', '2024-03-01');
INSERT INTO ProductionOrderRows (Id, ProductionOrderId, RowNumber, ProductId, Quantity, JobNumber, ProductionDate) VALUES (1, 1, 0, 1, 1000, 1, '2024-03-01');
INSERT INTO Machines (Id, Code, MachineGroupId) VALUES (1, 'MC1', 52), (2, 'COR', 50);
INSERT INTO ProductionOrderRowRoutings (Id, ProductionOrderRowId, MachineId, Sequence, RoutingSequence, NumberIn, NumberOut) VALUES (1, 1, 1, 1, 1, 1, 1);
INSERT INTO Boms (Id, ProductId, Code, CreatedAt) VALUES (1, 1, 'BOX-1', '2024-01-01');
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence, NumberIn, NumberOut) VALUES (1, 1, 2, 1, 1, 1), (2, 1, 1, 2, 1, 1);
INSERT INTO BomComponents (BomId, BomRoutingId, ProductId, IsLastMachine) VALUES (1, 1, 2, 0), (1, 2, 1, 1);
INSERT INTO Deposits (Id, Code, DepositTypeId, DefaultInboundLocationId, QualityDepositId) VALUES (1, 'MAG', 30, 1, 2), (2, 'QUA', 31, 2, NULL);
INSERT INTO DepositLocations (Id, Code, DepositId, MachineId, LocationTypeId) VALUES (1, 'MC1-POST', 1, 1, 41), (2, 'QUA-1', 2, NULL, NULL), (3, 'COR-POST', 1, 2, 41), (4, 'MC1-PRE', 1, 1, 42);
INSERT INTO MachinesMaterials (MachineId, MaterialId, MovementTreatmentId, IsInputMaterial) VALUES (1, 1, 82, 0), (2, 2, 80, 0);
INSERT INTO TransactionTypes (Id, Code, InventoryEffectType) VALUES (1, 'PROD', 1), (2, 'CONS', 2), (3, 'CORR', 1), (4, 'TRQ', 2), (5, 'SPLIT', 2);
INSERT INTO DeliveryModes (Id, IsDefault) VALUES (1, 1);
INSERT INTO Deliveries (Id, ProductionOrderRowId, ShippingDate) VALUES (1, 1, '2024-03-10');";

        /// <summary>
        /// Extra SQL runs after Base, so it can refer to Base's ids. The caller disposes the
        /// database.
        /// </summary>
        private static TestDatabase Database(string sql = "") {
            var db = new TestDatabase();
            db.Sql(Base + sql);
            return db;
        }

        /// <summary>A status file of the given sections, processed; the report path (null when every record applied).</summary>
        private static string Process(string sections) {
            // A new file name on each call, so several Process calls in one test never read an
            // older file.
            string path = Path.Combine(Path.GetTempPath(), $"velbenor-{Guid.NewGuid():N}.xml");
            File.WriteAllText(path, $"<?xml version=\"1.0\"?><DRDataTransferOut>{sections}</DRDataTransferOut>");
            // RunSync blocks until the asynchronous processing ends; Item2 of its result is the
            // report path.
            return ERP.Domain.AsyncHelpers.RunSync(() => ProcessorsManager.Process(path)).Item2;
        }

        /// <summary>A PalletStatus record of order 1001.01 on MC1, last machine, for a pallet (SSCC) of a quantity.</summary>
        private static string Pallet(int transaction, string sscc, int quantity, string more = "") =>
            $"<PalletStatus><TimeStamp>2024-03-05T10:00:00</TimeStamp><Transaction>{transaction}</Transaction><OrderNumber>1001</OrderNumber><PartNumber>01</PartNumber>" +
            $"<MachineCode>MC1</MachineCode><Sequence>1</Sequence><SSCCNumber>{sscc}</SSCCNumber><PalletNumber>1</PalletNumber><Quantity>{quantity}</Quantity>" +
            $"<ProductionTime>2024-03-05T09:30:00</ProductionTime><IsLastMachine>true</IsLastMachine>{more}</PalletStatus>";

        /// <summary>
        /// Same as Process, but through the command line; the file has no XML declaration here.
        /// </summary>
        [DbFact]
        public void ProcessThroughTheStartProducesThePallet() {
            using var db = Database();
            string path = Path.Combine(Path.GetTempPath(), "velbenor-produce.xml");
            File.WriteAllText(path, $"<DRDataTransferOut>{Pallet(0, "P1", 500)}</DRDataTransferOut>");

            var result = Start.Run("VelbeNor.Process", path);

            // Output is trimmed, so only the message itself is compared.
            Assert.Equal((0, "Every record applied"), (result.ExitCode, result.Output.Trim()));
            using var erp = db.Context();
            var pallet = erp.Pallets.Include("InboundProductTransactionRow.ProductTransaction").Single();
            // 500 pieces on location 1 (MC1-POST), produced by transaction type 1 (PROD) with a
            // main quantity of 500.
            Assert.Equal((500m, 1, 1, 500m), (pallet.Quantity, pallet.DepositLocationId.Value, pallet.InboundProductTransactionRow.ProductTransaction.TransactionTypeId, pallet.InboundProductTransactionRow.MainQuantity));
            // The document date is the day of the record's TimeStamp, 2024-03-05, without the
            // time.
            Assert.Equal(new DateTime(2024, 3, 5), pallet.InboundProductTransactionRow.ProductTransaction.DocumentDate);
            Assert.Equal(500m, erp.ProductTransactionRowPallets.Single(x => x.PalletId == pallet.Id).Quantity);
        }

        /// <summary>
        /// A chain of PalletStatus records on the same pallet across several files, each relying on
        /// the state the previous ones left.
        /// </summary>
        [DbFact]
        public void PalletStatusUpdatesQuarantinesSplitsConsumesAndCancels() {
            using var db = Database();
            // Transaction 0 creates P1 with 500, and transaction 1 changes it to 450. The PROD row
            // below reads 450, so the update rewrote that row rather than adding one.
            Assert.Null(Process(Pallet(0, "P1", 500) + Pallet(1, "P1", 450)));
            // Into quarantine: a transfer to the quality deposit; then 300 of the 450 stay, 150 are split off and unloaded.
            Assert.Null(Process(Pallet(1, "P1", 450, "<InQuarantine>true</InQuarantine>")));
            // A quantity of 300 under quarantine splits 150 off the 450 and brings 300 back.
            Assert.Null(Process(Pallet(1, "P1", 300, "<InQuarantine>true</InQuarantine>")));

            using (var erp = db.Context()) {
                // P1 and the split-off 150 end on location 2 (QUA-1) and are unloaded. The 300
                // returns as a new pallet on location 1.
                Assert.Equal(new[] { "P1 450 2 True", "000000000000000024 150 2 True", "000000000000000031 300 1 False" },
                    erp.Pallets.OrderBy(x => x.Id).ToList().Select(x => $"{x.Sscc} {x.Quantity:0} {x.DepositLocationId} {x.HasBeenDownloaded}"));
                // Transfers show deposit > holder deposit. The first moves 450 from MAG (1) into
                // QUA (2), and the last brings 300 back.
                Assert.Equal(new[] { "PROD 450", "TRQ 1>2 450", "SPLIT 150", "TRQ 2>1 300" }, erp.ProductTransactionRows.Include("ProductTransaction.TransactionType").OrderBy(x => x.Id).ToList()
                    .Select(x => x.ProductTransaction.TransactionType.Code + (x.ProductTransaction.HolderDepositId == null ? "" : $" {x.ProductTransaction.DepositId}>{x.ProductTransaction.HolderDepositId}") + $" {x.MainQuantity:0}"));
                Assert.Equal(new[] { 0, 1 }, erp.SyncDataLogEntries.Select(x => x.DataClass).OrderBy(x => x));
            }

            // Location 99 consumes the stored pallet, back in stock undoes it; a cancel deletes a new pallet.
            Assert.Null(Process(Pallet(1, "000000000000000031", 300, "<LocationStatus>99</LocationStatus>")));
            using (var erp = db.Context()) Assert.True(erp.Pallets.Single(x => x.Id == 3).HasBeenDownloaded);
            // Three records in one file: the stored pallet back in stock, P2 created, and P2
            // cancelled with transaction 2.
            Assert.Null(Process(Pallet(1, "000000000000000031", 300, "<IsInStock>true</IsInStock>") + Pallet(0, "P2", 100) + Pallet(2, "P2", 100)));
            using (var erp = db.Context()) {
                Assert.Equal("False True", $"{erp.Pallets.Single(x => x.Id == 3).HasBeenDownloaded} {erp.Pallets.Single(x => x.Sscc == "P2").IsDeleted}");
                // Because && binds tighter than ||, the filter takes the CONS row plus product 1's
                // rows after the first four. The two found, the undone consumption and cancelled
                // P2's production, both hold 0.
                Assert.Equal(new[] { 0m, 0m }, erp.ProductTransactionRows.Where(x => x.ProductTransaction.TransactionType.Code == "CONS" || x.ProductId == 1 && x.Id > 4).Select(x => x.MainQuantity));
            }
        }

        /// <summary>
        /// A corrugator run report creates the roll it made; a later report of the same run updates
        /// it.
        /// </summary>
        [DbFact]
        public void CombinationStatusStoresTheRunAndTheRollItMade() {
            using var db = Database();
            string Run(int meters) => $"<CombinationStatus><TimeStamp>2024-03-05T11:00:00</TimeStamp><Transaction>1</Transaction><RunID>42</RunID><MachineCode>COR</MachineCode>" +
                $"<BoardGrade>BC</BoardGrade><Status>2</Status><MetersProduced>{meters}</MetersProduced><Orders><CombinationOrderStatus><OrderNumber>1001</OrderNumber>" +
                "<PartNumber>01</PartNumber><Outs>2</Outs><SheetsProduced>2900</SheetsProduced><SheetsWaste>40</SheetsWaste></CombinationOrderStatus></Orders></CombinationStatus>";
            Assert.Null(Process(Run(1500)));

            using (var erp = db.Context()) {
                var run = erp.ProductionOrderRowRoutingCombinationStatus.Single();
                // Order row 1 on machine 2 (COR), with 2900 sheets and 1500 m stored as reported.
                Assert.Equal((1, 2, 4200, 2900, 1500m), (run.ProductionOrderRowId.Value, run.MachineId.Value, run.VelbeNorRunReference, run.SheetsProduced, run.MetersProduced));
                // 1500 m of a 1 m wide roll of 150 g/m²: 225 kg, on the corrugator's document of the day; the SSCC has no check digit.
                var roll = erp.Pallets.Include("InboundProductTransactionRow.ProductTransaction").Single();
                // The weight is 1500 m x 1.000 m (Dimension1 1000 mm) x 150 g/m² = 225,000 g = 225
                // kg. It is booked as transaction type 3 (CORR).
                Assert.Equal(("00000000000000001", 225m, 3, 225m), (roll.Sscc, roll.Quantity, roll.InboundProductTransactionRow.ProductTransaction.TransactionTypeId, roll.InboundProductTransactionRow.MainQuantity));
            }

            // A later report of the run, at 2000 m: the same roll, now 300 kg.
            Assert.Null(Process(Run(2000)));
            using (var erp = db.Context()) {
                var roll = erp.Pallets.Include("InboundProductTransactionRow").Single();
                // 2000 m x 1 m x 150 g/m² = 300 kg. The pallet, its inbound row and its link row
                // all change, and Single proves no second roll was made.
                Assert.Equal(("00000000000000001", 300m, 300m, 300m), (roll.Sscc, roll.Quantity, roll.InboundProductTransactionRow.MainQuantity, erp.ProductTransactionRowPallets.Single().Quantity));
            }
        }

        /// <summary>
        /// Two rolls on COR-POST lose weight, and the loss is consumed.
        /// </summary>
        [DbFact]
        public void RollStatusConsumesWhatTheRollLost() {
            using var db = Database(@"
INSERT INTO Pallets (Id, Sscc, ProductId, Quantity, DepositLocationId) VALUES (1, 'R1', 2, 225, 3), (2, 'R2', 2, 100, 3);");
            // Only the roll id and the remaining weight vary; MetersRemaining is always 500.
            string Roll(string id, int remaining) => $"<RollStatus><MachineCode>COR</MachineCode><RollID>{id}</RollID><RollOut>2024-03-06T09:00:00</RollOut>" +
                $"<MetersRemaining>500</MetersRemaining><WeightRemaining>{remaining}</WeightRemaining></RollStatus>";

            Assert.Null(Process(Roll("R1", 75) + Roll("R2", 0)));

            using var erp = db.Context();
            // R1 drops from 225 to 75 and takes the 500 remaining meters. R2 reaches 0, so it is
            // unloaded, keeps its 100 and gets no linear meters.
            Assert.Equal(new[] { "75 500 False", "100  True" }, erp.Pallets.OrderBy(x => x.Id).ToList().Select(x => $"{x.Quantity:0} {x.LinearMeters:0} {x.HasBeenDownloaded}"));
            var consumed = erp.ProductTransactionRows.Include("ProductTransaction").Single();
            // One CONS row (type 2) on machine 2 holds both losses: (225 - 75) + (100 - 0) = 250.
            Assert.Equal((2, 2, 250m), (consumed.ProductTransaction.TransactionTypeId, consumed.ProductTransaction.MachineId.Value, consumed.MainQuantity));
        }

        /// <summary>
        /// Three record kinds in one file, each writing fields on a different table.
        /// </summary>
        [DbFact]
        public void MachineLoadArticleStatusAndPalletPreparationWriteTheirFields() {
            using var db = Database(@"
INSERT INTO PalletTypes (Id, Code) VALUES (1, 'EUR');
INSERT INTO Pallets (Id, Sscc, ProductId, Quantity) VALUES (1, 'P1', 1, 500);");

            Assert.Null(Process("<MachineLoad><Machines><Machine><MachineCode>MC1</MachineCode><FirstFreeDate>2024-03-08T06:00:00</FirstFreeDate>" +
                "<FirstFreeDayDate>2024-03-09T00:00:00</FirstFreeDayDate><FirstFree2DaysDate>2024-03-11T00:00:00</FirstFree2DaysDate></Machine></Machines></MachineLoad>" +
                "<ArticleStatus><Number>BOX-1</Number><Palletization><Order><OrderNumber>1001</OrderNumber><PartNumber>01</PartNumber><QuantityPerPallet>500</QuantityPerPallet>" +
                "<NumStacksPerPallet>5</NumStacksPerPallet><PalletType>EUR</PalletType></Order></Palletization></ArticleStatus>" +
                "<PalletPreparationStatus><TimeStamp>2024-03-06T09:00:00</TimeStamp><SSCCNumber>P1</SSCCNumber><Status>0</Status></PalletPreparationStatus>"));

            using var erp = db.Context();
            var machine = erp.Machines.Single(x => x.Code == "MC1");
            // FirstFreeDate takes FirstFreeDayDate (9 March), not the earlier FirstFreeDate value.
            // SecondFreeDate takes FirstFree2DaysDate.
            Assert.Equal((new DateTime(2024, 3, 9), new DateTime(2024, 3, 11)), (machine.FirstFreeDate.Value, machine.SecondFreeDate.Value));
            var routing = erp.ProductionOrderRowRoutings.Single();
            // Pallet type EUR (1), 500 per pallet and 5 layers from NumStacksPerPallet. With one
            // bundle per layer, each bundle holds 500 / 5 = 100.
            Assert.Equal("1 500 5 1 100", $"{routing.PalletTypeId} {routing.QuantityPerPallet:0} {routing.LayersPerPallet} {routing.BundlesPerLayer} {routing.QuantityPerBundle:0}");
            // Status 0 sets only the preparation start.
            Assert.Equal(new DateTime(2024, 3, 6, 9, 0, 0), erp.Pallets.Single().PreparationStart);
        }

        /// <summary>
        /// With PalletStatusProduceIsSuspended on, production is booked as suspended until
        /// preparation ends.
        /// </summary>
        [DbFact]
        public void PalletPreparationEndConfirmsASuspendedPallet() {
            using var db = Database(@"
INSERT INTO Settings (SettingCategoryId, Name, Value) VALUES (1, 'PalletStatusProduceIsSuspended', '1');");
            Assert.Null(Process(Pallet(0, "P1", 500)));

            // Start (status 0) and end (status 1) of the same pallet, in one file.
            Assert.Null(Process("<PalletPreparationStatus><TimeStamp>2024-03-06T09:00:00</TimeStamp><SSCCNumber>P1</SSCCNumber><Status>0</Status></PalletPreparationStatus>" +
                "<PalletPreparationStatus><TimeStamp>2024-03-06T09:20:00</TimeStamp><SSCCNumber>P1</SSCCNumber><Status>1</Status></PalletPreparationStatus>"));

            using var erp = db.Context();
            var pallet = erp.Pallets.Include("InboundProductTransactionRow").Single();
            // The end confirms the pallet's inbound row, 500 no longer suspended, and records the
            // end time.
            Assert.Equal((false, 500m, new DateTime(2024, 3, 6, 9, 20, 0)), (pallet.InboundProductTransactionRow.IsSuspended, pallet.InboundProductTransactionRow.MainQuantity, pallet.PreparationEnd.Value));
            // One suspended row remains, emptied to 0.
            Assert.Equal(0m, erp.ProductTransactionRows.Single(x => x.IsSuspended).MainQuantity);
        }

        /// <summary>
        /// Transaction 1 builds a trip from a loading list, and transaction 2 deletes it.
        /// </summary>
        [DbFact]
        public void LoadingListStatusBuildsTheTripAndUnscheduleDeletesIt() {
            using var db = Database(@"
INSERT INTO Pallets (Id, Sscc, ProductId, Quantity, DepositLocationId) VALUES (1, 'P1', 1, 500, 1);");
            string List(int transaction) => $"<LoadingListStatus><Transaction>{transaction}</Transaction><LoadingListID>555</LoadingListID><ShipTime>2024-03-07T06:00:00</ShipTime>" +
                "<Orders><LoadingListOrder><OrderNumber>1001</OrderNumber><PartNumber>01</PartNumber><Quantity>500</Quantity><Distance>120</Distance>" +
                "<Pallets><LoadingListPallet><SSCCNumber>P1</SSCCNumber><Quantity>500</Quantity></LoadingListPallet></Pallets></LoadingListOrder></Orders></LoadingListStatus>";

            // The pallet on location 1 belongs to deposit 1 (MAG), which the trip row takes as its
            // deposit.
            Assert.Null(Process(List(1)));
            using (var erp = db.Context()) {
                var row = erp.TripRows.Include("Trip").Include("TripRowPallets").Single();
                // Part 01 is the order's first row (RowNumber 0), whose delivery the trip row ships.
                Assert.Equal(("555", 71, 1, 1, 500m, 1), (row.Trip.DocumentNumber, row.Trip.StatusId.Value, row.DeliveryId.Value, row.DepositId, row.ShippingQuantity, row.TripRowPallets.Single().PalletId));
            }

            Assert.Null(Process(List(2)));
            // Deletion is soft: trip, row and pallet link all remain, flagged as deleted.
            using (var erp = db.Context()) Assert.True(erp.Trips.Single().IsDeleted && erp.TripRows.Single().IsDeleted && erp.TripRowPallets.Single().IsDeleted);
        }

        /// <summary>
        /// Scheduling, producing on the last machine, then unscheduling the same routing.
        /// </summary>
        [DbFact]
        public void OrderStatusSchedulesProducesAndUnschedules() {
            using var db = Database();
            string Status(int status, string more = "") => $"<OrderStatus><OrderNumber>1001</OrderNumber><PartNumber>01</PartNumber><MachineCode>MC1</MachineCode>" +
                $"<Sequence>1</Sequence><RouteNumber>1</RouteNumber><Status>{status}</Status><NumPartsScheduled>1</NumPartsScheduled><QuantityScheduled>1000</QuantityScheduled>{more}</OrderStatus>";

            // Status 1 gives a record with StatusId 21 (Scheduled) and status 2 one with 22
            // (Produced). The produced record points at the scheduled one as its father and stores
            // EventID 77.
            Assert.Null(Process(Status(1) + Status(2, "<IsLastMachine>true</IsLastMachine><QuantityProduced>980</QuantityProduced><ProductionData><EventID>77</EventID></ProductionData>")));
            using (var erp = db.Context()) {
                Assert.Equal(new[] { "21 1000  0", "22 980 1 77" }, erp.ProductionOrderRowRoutingStatus.OrderBy(x => x.Id).ToList()
                    .Select(x => $"{x.StatusId} {x.Quantity:0} {x.FatherProductionOrderRowRoutingStatusId} {x.ExternalEvent2}"));
            }

            // Status 0 removes the scheduled record and keeps the produced one.
            Assert.Null(Process(Status(0)));
            using (var erp = db.Context()) Assert.Equal(22, erp.ProductionOrderRowRoutingStatus.Single().StatusId);
        }

        /// <summary>
        /// Scheduling with 0 pieces, then producing without IsLastMachine.
        /// </summary>
        [DbFact]
        public void ProduceGivesAScheduledRowOfNoQuantityTheScheduledQuantityAndSucceeds() {
            using var db = Database();
            string Status(int status, int scheduled, string more = "") => $"<OrderStatus><OrderNumber>1001</OrderNumber><PartNumber>01</PartNumber><MachineCode>MC1</MachineCode>" +
                $"<Sequence>1</Sequence><RouteNumber>1</RouteNumber><Status>{status}</Status><NumPartsScheduled>1</NumPartsScheduled><QuantityScheduled>{scheduled}</QuantityScheduled>{more}</OrderStatus>";

            Assert.Null(Process(Status(1, 0)));
            Assert.Null(Process(Status(2, 1000, "<QuantityProduced>980</QuantityProduced>")));
            using var erp = db.Context();
            // The scheduled record is given the 1000 of the produce record, and the produced 980
            // still points at it.
            Assert.Equal(new[] { "21 1000 ", "22 980 1" }, erp.ProductionOrderRowRoutingStatus.OrderBy(x => x.Id).ToList()
                .Select(x => $"{x.StatusId} {x.Quantity:0} {x.FatherProductionOrderRowRoutingStatusId}"));
        }

        /// <summary>
        /// One bad record, one disabled interface and one good pallet: only the first two go to the
        /// report.
        /// </summary>
        [DbFact]
        public void RecordsWithErrorsGoToTheReport() {
            // Disables the MachineLoad interface, so its record fails.
            using var db = Database(@"
UPDATE Settings SET Value = '0' WHERE Name = 'IsMachineLoadEnabled';");
            string path = Path.Combine(Path.GetTempPath(), "velbenor-errors.xml");
            // Order 9999 does not exist, so its OrderStatus can't find a production order row.
            File.WriteAllText(path, "<DRDataTransferOut><OrderStatus><OrderNumber>9999</OrderNumber><PartNumber>01</PartNumber><MachineCode>MC1</MachineCode><Status>1</Status></OrderStatus>" +
                "<MachineLoad><Machines><Machine><MachineCode>MC1</MachineCode></Machine></Machines></MachineLoad>" + Pallet(0, "P1", 500) + "</DRDataTransferOut>");

            var result = Start.Run("VelbeNor.Process", path);

            // The report is the input path with ".dyna-processed" appended.
            string report = Path.Combine(Path.GetTempPath(), "velbenor-errors.xml.dyna-processed");
            // Any failed record makes the run exit 1 and print the report path.
            Assert.Equal((1, $"Errors report: {report}"), (result.ExitCode, result.Output.Trim()));
            using var file = File.OpenRead(report);
            // The report uses the same DRDataTransferOut shape as the input, with errors attached
            // to each failed record.
            var errors = (DRDataTransferOut)new XmlSerializer(typeof(DRDataTransferOut)).Deserialize(file);
            Assert.Equal(("Cannot find ProductionOrderRow", "Interface is not enabled"), (errors.OrderStatus.Single().Errors.Single().Message, errors.MachineLoad.Single().Errors.Single().Message));
            // The applied pallet record is left out of the report.
            Assert.Null(errors.PalletStatus);
        }

        /// <summary>
        /// One fixed-width line read by the PcTopp processor must give the same routing statuses as
        /// the OrderStatus test.
        /// </summary>
        [DbFact]
        public void PcToppStatusFileSchedulesAndProducesTheOrderRow() {
            using var db = Database();
            // Width of each field in line order; fields past the values given are written as
            // blanks.
            int[] widths = { 1, 10, 4, 1, 6, 1, 6, 7, 2, 2, 8, 4, 8, 4, 8, 4, 6, 6, 6, 3, 5, 5, 120, 6, 9, 1, 4, 4, 6, 6, 6, 6, 6, 6, 4, 4, 8, 4, 4 };
            var values = new[] { "0", "1001", "1", "1", "MC1", "", "EXP", "", "", "1", "05032024", "0800", "05032024", "0830", "05032024", "1130", "1000", "980", "20", "", "", "", "", "", "", "X", "", "", "", "", "", "", "", "", "", "", "4D" };
            string path = Path.Combine(Path.GetTempPath(), "pctopp-status.txt");
            // PadRight pads each value to its width and never cuts it, so every value here fits
            // its field.
            File.WriteAllText(path, string.Concat(widths.Select((w, i) => (i < values.Length ? values[i] : "").PadRight(w))) + "\n");

            var result = Start.Run("PcTopp.Process", path);

            Assert.Equal((0, "Every record applied"), (result.ExitCode, result.Output.Trim()));
            using var erp = db.Context();
            // The line's setup start dates both records; 980 good of 1000 scheduled, event 0x4D.
            Assert.Equal(new[] { "21 1000  0", "22 980 1 77" }, erp.ProductionOrderRowRoutingStatus.OrderBy(x => x.Id).ToList()
                .Select(x => $"{x.StatusId} {x.Quantity:0} {x.FatherProductionOrderRowRoutingStatusId} {x.ExternalEvent2}"));
            // The date and time fields read as ddMMyyyy and HHmm: 05032024 and 0800 give 5 March
            // 2024 at 08:00.
            Assert.Equal(new DateTime(2024, 3, 5, 8, 0, 0), erp.ProductionOrderRowRoutingStatus.OrderBy(x => x.Id).First().TransactionDate);
        }
    }
}
