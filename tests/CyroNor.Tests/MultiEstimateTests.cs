/*
 * Exercises the multi-BOM estimate job and the CostsHelper calculations it prices with, against
 * one seeded plant. PlantDatabase writes the machine-group and waste settings and the Plant rows
 * into a fresh TestDatabase. Each test then either runs Start.Run with no arguments and reads the
 * stored estimates back through a new context, or calls CostsHelper directly on a context. Each
 * test owns its database through a using declaration, and SQL run after a context exists is read
 * through a context opened later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyroNor.Peltezo.Requests;
using Xunit;

namespace CyroNor.Tests
{
    public class MultiEstimateTests
    {
        // Multi-BOM 82: BOM 1 (ratio 1) and BOM 2 (ratio 2), each a corrugator (group 1) then a die cutter (group 10)
        // that makes 2 (BOM 1) or 4 (BOM 2) pieces per sheet; quality 1 is liner 140, fluting 120 (take-up 1.4), liner
        // 140; the papers cost 0.8 and 0.6 a kg; the machines' final hourly costs are those of last month.
        private const string Plant = @"
INSERT INTO Customers (Id, MachineWasteTolerancePercent) VALUES (1, 1);
INSERT INTO Machines (Id, MachineGroupId, Speed, SetUpTime, Waste, WastePercent) VALUES (1, 1, 6000, 30, 20, 2), (2, 10, 3000, 45, 10, 3);
INSERT INTO LotMachineWastes (MachineId, Quantity, WastePercent) VALUES (2, 2000, 5), (2, 10000, 4);
INSERT INTO AvailableHeights (CombinationHeight) VALUES (2500), (2400);
INSERT INTO FluteDefinitions (Id, Flute, Position, TakeUpFactor) VALUES (1, 'C', 1, 1.4), (2, 'E', 2, 1.25);
INSERT INTO PaperTypes (Id, Code, ActualGrammage) VALUES (1, 'KL140', 140), (2, 'FL120', 120);
INSERT INTO Qualities (Id, FluteId, OuterlinerId, Flute1Id, Innerliner1Id, Grammage) VALUES (1, 1, 1, 2, 1, 450), (2, 2, 1, 2, 1, 400);
INSERT INTO Products (Id, StandardPriceD) VALUES (101, 0.8), (102, 0.6), (201, NULL), (202, NULL);
INSERT INTO PaperTypeProductRanges (PaperTypeId, ProductId) VALUES (1, 101), (2, 102);
INSERT INTO Boms (Id, CreatedAt, CustomerId, ProductId) VALUES (1, '2024-01-01', 1, 201), (2, '2024-01-01', 1, 202);
INSERT INTO BomDetails (Id, SheetLength, SheetWidth, M2Sheet, ProductionQualityId) VALUES (1, 1200, 800, 0.96, 1), (2, 1000, 600, 0.6, 1);
INSERT INTO BomRoutings (Id, BomId, MachineId, Sequence, NumberIn, NumberOut) VALUES (1, 1, 1, 1, 1, 1), (2, 1, 2, 2, 1, 2), (3, 2, 1, 1, 1, 1), (4, 2, 2, 2, 1, 4);
INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (1, 1), (1, 2), (2, 3), (2, 4);
INSERT INTO MultiBoms (Id) VALUES (82);
INSERT INTO MultiBomComponents (MultiBomId, BomId, Ratio) VALUES (82, 1, 1), (82, 2, 2);
INSERT INTO HourlyMachineFinalCosts (MachineId, Year, Month, FixCost, VariableCost, AmortizationCost) VALUES (1, @year, @month, 100, 50, 20), (2, @year, @month, 60, 30, 10);
INSERT INTO Costs (Id, Code) VALUES (1, 'CARTA'), (2, 'FIXPROD'), (3, 'AMMAVV');
INSERT INTO EstimateStructureDetails (Id, TypeId, CostId) VALUES (1, 186, NULL), (2, 186, NULL), (3, 184, 1), (4, 184, 2), (5, 184, 3), (6, 185, NULL);";

        /// <summary>
        /// The waste settings are the ones GetSettingWastes hands back: conversion 4, corrugator
        /// semifinished 2 and finished good 1. Corrugator is group 1, which is machine 1's group.
        /// </summary>
        private static TestDatabase PlantDatabase() {
            var db = new TestDatabase();
            db.Setting("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator", 1);
            db.Setting("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator", 2);
            db.Setting("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator", 3);
            db.Setting("Estimates.Conversion:CycleWastePercent", 4);
            db.Setting("Estimates.Corrugator:SemifinishedWastePercent", 2);
            db.Setting("Estimates.Corrugator:FinishedGoodWastePercent", 1);
            // The hourly costs are stamped with the year and month one month before the run,
            // passed as SQL parameters, so the job finds last month's row whenever the tests run;
            // in January this gives December of the year before.
            var lastMonth = DateTime.Now.AddMonths(-1);
            db.Sql(Plant, ("@year", lastMonth.Year), ("@month", lastMonth.Month));
            return db;
        }

        [DbFact]
        public void DefaultJobStoresOneEstimatePerComponentPricedFromPaperAndMachines() {
            using var db = PlantDatabase();
            var result = Start.Run();

            Assert.Equal(0, result.ExitCode);
            using var dbContext = db.Context();
            var estimates = dbContext.Estimates.OrderBy(x => x.BomId).ToList();
            // Quantities follow each component's ratio: 5000 for BOM 1 at ratio 1 and 10000 for
            // BOM 2 at ratio 2.
            Assert.Equal(new[] { 5000m, 10000m }, estimates.Select(x => x.Quantity));
            var details = dbContext.EstimateDetails.Include("EstimateStructureDetail.Cost").ToList();
            // Twelve details are one per estimate for each of the six EstimateStructureDetails
            // rows.
            Assert.Equal(12, details.Count);
            // Single fails when an estimate has no detail, or more than one, for a cost code; rows
            // whose structure detail has no cost give a null Cost?.Code and never match.
            Func<int, string, decimal> price = (estimateId, code) => details.Single(x => x.EstimateId == estimateId && x.EstimateStructureDetail.Cost?.Code == code).Price;
            // BOM 1: 2869 sheets (2500 cut + 10 + 4% lot + 4% cycle, then + 20 + 2% + 2% on the corrugator, + 1% customer)
            // of 0.96 m² at 140 + 168 + 140 g/m²; die cutter 55 min, corrugator 12 min (1147.6 m); setups 45 and 30 min.
            Assert.Equal(894.577152m, price(estimates[0].Id, "CARTA"));
            // FIXPROD uses the fixed hourly costs: 55 die-cutter minutes at 60 an hour give 55,
            // and 0.2 corrugator hours at 100 give 20, 75 in all; 55m / 60 has no exact decimal
            // form, hence the six-place comparison.
            Assert.Equal(55m / 60 * 60 + 0.2m * 100, price(estimates[0].Id, "FIXPROD"), 6);
            // AMMAVV applies the amortisation rates to the setup times: 0.75 h × 10 for the die
            // cutter plus 0.5 h × 20 for the corrugator gives 17.5.
            Assert.Equal(0.75m * 10 + 0.5m * 20, price(estimates[0].Id, "AMMAVV"));
            Assert.True(price(estimates[1].Id, "CARTA") > 0 && price(estimates[1].Id, "FIXPROD") > 0 && price(estimates[1].Id, "AMMAVV") > 0);
            // Structure rows of types 185 and 186 carry no cost and are stored with price zero.
            Assert.All(details.Where(x => x.EstimateStructureDetail.Cost == null), x => Assert.Equal(0m, x.Price));
        }

        [DbFact]
        public void BomWithNoRoutedStepIsPricedFromItsPaperAlone() {
            using var db = PlantDatabase();
            // The second component becomes BOM 3 of customer 2 (2 % tolerance), whose only component has no routing.
            db.Sql("INSERT INTO Customers (Id, MachineWasteTolerancePercent) VALUES (2, 2); INSERT INTO Products (Id) VALUES (203);" +
                   "INSERT INTO Boms (Id, CreatedAt, CustomerId, ProductId) VALUES (3, '2024-01-01', 2, 203);" +
                   "INSERT INTO BomDetails (Id, SheetLength, SheetWidth, M2Sheet, ProductionQualityId) VALUES (3, 1000, 500, 0.5, 1);" +
                   "INSERT INTO BomComponents (BomId, BomRoutingId) VALUES (3, NULL); UPDATE MultiBomComponents SET BomId = 3, Ratio = 1 WHERE BomId = 2");

            Assert.Equal(0, Start.Run().ExitCode);
            using var dbContext = db.Context();
            // Only cost rows are kept, ordered by BOM and then by structure detail 3, 4, 5, so the
            // list is CARTA, FIXPROD and AMMAVV for BOM 1 followed by the same three for BOM 3.
            var prices = dbContext.EstimateDetails.Where(x => x.EstimateStructureDetail.CostId != null).OrderBy(x => x.Estimate.BomId).ThenBy(x => x.EstimateStructureDetailId)
                .Select(x => x.Price).ToList();
            // BOM 3: 5000 + 2 % = 5100 sheets of 0.5 m² at 0.3248 a m² (140 g at 0.8, 168 g at 0.6, 140 g at 0.8), and no machine.
            Assert.Equal(new[] { 894.577152m, 5100 * 0.5m * 0.3248m, 0, 0 }, prices.Take(1).Concat(prices.Skip(3)));
        }

        [DbFact]
        public void MissingMultiBomStopsTheStartWithEntityFrameworksError() {
            using var db = new TestDatabase();
            var result = Start.Run();
            // With nothing seeded, the run exits with 1 and the message of a sequence query that
            // found no rows; Trim drops the whitespace around the captured error.
            Assert.Equal((1, "Sequence contains no elements"), (result.ExitCode, result.Error.Trim()));
        }

        [DbFact]
        public void WasteDependsOnMachineLotsRoutingAndTolerances() {
            using var db = PlantDatabase();
            // The smallest lot at or above the quantity, else the machine's own percentage.
            Assert.Equal(new[] { 5m, 4m, 3m }, new[] { 1500m, 2500m, 20000m }.Select(x => CostsHelper.GetMachineWastePercent(2, x)));
            using var dbContext = db.Context();
            // GetBomById loads BOM 1 with its components, whose two routings are the corrugator
            // and then the die cutter.
            var bom = CostsHelper.GetBomById(1, dbContext);
            // A corrugator among several steps takes the semifinished percentage; the cycle is shared by the others.
            CostsHelper.GetSettingWastes(dbContext, bom.BomComponents.ToList(), out var conversion, out var corrugator);
            Assert.Equal((4m, 2m), (conversion, corrugator));
            // With the corrugator as the only step, the conversion share is 0 and the corrugator
            // takes the finished-good 1.
            CostsHelper.GetSettingWastes(dbContext, bom.BomComponents.Take(1).ToList(), out conversion, out corrugator);
            Assert.Equal((0m, 1m), (conversion, corrugator));
            Assert.Equal(2869m, CostsHelper.IterateBomComponentsAndGetQuantities(dbContext, bom, 5000));

            // The supplier of the board adds its percentage; a negative fixed customer tolerance takes off.
            db.Sql("UPDATE BomDetails SET ProductionQualityProductId = 101 WHERE Id = 1; INSERT INTO Suppliers (Id, InboundSheetsTolerancePercent) VALUES (1, 2);" +
                   "INSERT INTO ProductSupplierReferences (ProductId, SupplierId) VALUES (101, 1); UPDATE Customers SET MachineWasteTolerance = -30");
            using var changed = db.Context();
            var quantities = new List<decimal>();
            // The callback fires twice here, first with 2710 and last with the total the method
            // returns.
            var sheets = CostsHelper.IterateBomComponentsAndGetQuantities(changed, CostsHelper.GetBomById(1, changed), 5000, (component, machine, quantity) => quantities.Add(quantity));
            // The total is 2896 sheets, against 2869 before the changes.
            Assert.Equal(2840m + 29 - 30 + 57, sheets);
            Assert.Equal(new[] { 2710m, sheets }, quantities);
        }

        [DbFact]
        public void PaperWeightOfAQualityCountsTheFlutesTakeUp() {
            using var db = PlantDatabase();
            using var dbContext = db.Context();
            var papers = new List<(string, decimal)>();
            // The callback gets each paper with its flute and a grammage already scaled by the
            // flute's take-up: the fluting's 120 g × 1.4 gives 168.
            CostsHelper.IterateQualityPapers(dbContext.Qualities.Find(1), (paperType, flute, grammage, rct) => papers.Add((paperType.Code, grammage)));

            Assert.Equal(new[] { ("KL140", 140m), ("FL120", 168m), ("KL140", 140m) }, papers);
            // GetGrammage sums the scaled papers, 140 + 168 + 140 = 448, in place of the stored
            // 450.
            Assert.Equal(448m, CostsHelper.GetGrammage(dbContext.Qualities.Find(1)));
            // Quality 2's flute defines only the second position: the first fluting weighs nothing, so the stored
            // grammage stands.
            Assert.Equal(400m, CostsHelper.GetGrammage(dbContext.Qualities.Find(2)));
        }
    }
}
