/*
 * Works out a standard cost per unit for production order rows and for sales transaction rows by
 * summing the prices of a filtered slice of an estimate's detail lines and dividing by the
 * estimate quantity. For sales rows, it first reprices two kinds of line from the month before the
 * estimate date. Lines whose cost code contains "PROD" or "AVV" are collapsed into one line priced
 * from hourly machine final costs. The "CARTA" line is priced from monthly paper-type values
 * applied to a sheet quantity. That sheet quantity is rebuilt backwards through the BOM routing
 * with machine, setting, customer and supplier waste. The Set methods write results onto tracked
 * entities without saving, so the caller must save the context afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Requests;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.ApiSAP.Requests
{
    public static class BaseHelper
    {
        /// <summary>
        /// Loads the row with FirstAsync, so a missing id throws. The row is tracked, so the
        /// assigned cost is only persisted when the caller saves the context. A zero or null result
        /// leaves any existing StandardCostPerUnit untouched.
        /// </summary>
        public static async Task SetProductionOrderRowStandardCostPerUnit(ErpDatabaseContainer dbContext, int id)
        {
            var productionOrderRow = await dbContext.ProductionOrderRows.Where(x => x.Id == id).FirstAsync();
            if (productionOrderRow.EstimateId.IsNullOrZero())
            {
                return;
            }

            var costSum = await BaseHelper.GetProductionOrderRowStandardCostPerUnit(dbContext, productionOrderRow.Id, productionOrderRow.EstimateId.Value, productionOrderRow.Quantity);
            if (!costSum.IsNullOrZero())
            {
                productionOrderRow.StandardCostPerUnit = costSum;
            }
        }
        /// <summary>
        /// Returns 0 for a zero quantity and null when the estimate has no parsed details.
        /// Otherwise it returns the sum of detail prices times quantity/estimate quantity, divided
        /// by quantity, which reduces to sum/estimate quantity. For example, sum 500, estimate
        /// quantity 1000 and quantity 250 give a multiplier of 0.25, and 500*0.25/250 = 0.5. The
        /// result is rounded to 7 decimals, and an estimate quantity of 0 makes the division throw.
        /// </summary>
        public static async Task<decimal?> GetProductionOrderRowStandardCostPerUnit(ErpDatabaseContainer dbContext, int productionOrderRowId, int estimateId, decimal quantity)
        {
            if (quantity.IsNullOrZero())
            {
                return new decimal();
            }

            var parsedEstimateDetails = await BaseHelper._getParsedEstimateDetails(dbContext, estimateId);
            if (parsedEstimateDetails.Any())
            {
                // Every parsed detail comes from the same estimate id, so the first one's Estimate
                // carries the quantity for all of them.
                var multiplier = quantity / parsedEstimateDetails.First().Estimate.Quantity;
                return Math.Round(parsedEstimateDetails.Select(x => x.Price).Sum() * multiplier / quantity, 7);
            }

            return null;
        }

        /// <summary>
        /// The id names an invoice when isInvoice is true and a product transaction otherwise.
        /// Either way the rows are non-deleted and ordered by RowNumber, and costs are written onto
        /// the tracked rows without saving.
        /// </summary>
        public static async Task SetStandardSalesCostPerUnit(ErpDatabaseContainer dbContext, int id, bool isInvoice)
        {
            List<ProductTransactionRow> productTransactionRows;
            if (isInvoice)
            {
                productTransactionRows = (await dbContext.Invoices.Where(x => x.Id == id).Include("InvoiceRows.ProductTransactionRow.Delivery.SalesOrderRow")
                    .FirstAsync()).InvoiceRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).Select(x => x.ProductTransactionRow).ToList();
            }
            else
            {
                productTransactionRows = (await dbContext.ProductTransactions.Where(x => x.Id == id)
                    .Include("ProductTransactionRows.Delivery.SalesOrderRow").FirstAsync()).ProductTransactionRows.Where(x => !x.IsDeleted).OrderBy(x => x.RowNumber).ToList();
            }

            foreach (var productTransactionRow in productTransactionRows)
            {
                // The conditions short-circuit in order, so Delivery is only dereferenced once
                // DeliveryId is set and SalesOrderRow only once SalesOrderRowId is set.
                if (!productTransactionRow.DeliveryId.IsNullOrZero() && !productTransactionRow.Delivery.SalesOrderRowId.IsNullOrZero() &&
                    !productTransactionRow.Delivery.SalesOrderRow.EstimateId.IsNullOrZero())
                {
                    var costSum = await BaseHelper.GetStandardSalesCostPerUnit(dbContext, productTransactionRow.Delivery.SalesOrderRowId.Value,
                        productTransactionRow.Delivery.SalesOrderRow.EstimateId.Value, productTransactionRow.MainQuantity);
                    if (!costSum.IsNullOrZero())
                    {
                        productTransactionRow.StandardSalesCostPerUnit = costSum;
                    }
                }
            }
        }
        /// <summary>
        /// Follows the same final formula as the production version, with the same 0 and null early
        /// results. Before that, it may overwrite prices on the in-memory detail list. Those
        /// details are loaded without tracking, so none of the repricing reaches the database.
        /// </summary>
        public static async Task<decimal?> GetStandardSalesCostPerUnit(ErpDatabaseContainer dbContext, int salesOrderRowId, int estimateId, decimal quantity)
        {
            if (quantity.IsNullOrZero())
            {
                return new decimal();
            }

            var parsedEstimateDetails = await BaseHelper._getParsedEstimateDetails(dbContext, estimateId);

            // Contains is a substring test, so "FIXPROD", "VARPROD", "AMMPROD" and their "AVV"
            // counterparts all count as machine lines here.
            if (parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("PROD") || x.EstimateStructureDetail.Cost.Code.Contains("AVV"))).Any())
            {
                var amountDetail = parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("PROD") || x.EstimateStructureDetail.Cost.Code.Contains("AVV"))).FirstOrDefault();
                // Uses the month before the estimate date's month (December of the year before for
                // a January estimate).
                var totalMachineAmounts = await BaseHelper._getMachinesAmountFromFinals(dbContext, quantity, amountDetail.Estimate.BomId, amountDetail.Estimate.Date.AddMonths(-1).Month, amountDetail.Estimate.Date.AddMonths(-1).Year);
                var totalFixValue = totalMachineAmounts.totalFixValue;
                var totalVariableValue = totalMachineAmounts.totalVariableValue;
                var totalAmortizationValue = totalMachineAmounts.totalAmortizationValue;

                decimal value = 0;
                // If all three totals are zero or null, which includes the all-null result when a
                // machine has no final cost record, value stays 0 and the estimate's own machine
                // lines are kept.
                if (!(totalFixValue.IsNullOrZero() && totalVariableValue.IsNullOrZero() && totalAmortizationValue.IsNullOrZero()))
                {
                    // Each total is only added when the estimate has a line of the matching
                    // category. For example, an estimate with FIXPROD and VARPROD lines but no
                    // AMMPROD line takes fixed plus variable and drops amortization.
                    if (parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("FIXPROD") || x.EstimateStructureDetail.Cost.Code.Contains("FIXAVV"))).Any())
                    {
                        value += (totalFixValue ?? 0);
                    }
                    if (parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("VARPROD") || x.EstimateStructureDetail.Cost.Code.Contains("VARAVV"))).Any())
                    {
                        value += (totalVariableValue ?? 0);
                    }
                    if (parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("AMMPROD") || x.EstimateStructureDetail.Cost.Code.Contains("AMMAVV"))).Any())
                    {
                        value += (totalAmortizationValue ?? 0);
                    }
                }

                if (!value.IsNullOrZero())
                {
                    // Every other machine line is removed so that the single remaining
                    // amountDetail carries the recomputed machine cost without double counting.
                    var listToRemove = parsedEstimateDetails.Where(x => x.Id != amountDetail.Id && x.EstimateStructureDetail.Cost != null && (x.EstimateStructureDetail.Cost.Code.Contains("PROD") || x.EstimateStructureDetail.Cost.Code.Contains("AVV"))).ToList();
                    foreach (var detail in listToRemove)
                    {
                        parsedEstimateDetails.Remove(detail);
                    }

                    amountDetail.Price = value;
                }
            }

            decimal? totalPaperValue;
            // Unlike the machine codes, the paper line must match "CARTA" exactly.
            if (parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && x.EstimateStructureDetail.Cost.Code == "CARTA").Any())
            {
                var paperDetail = parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && x.EstimateStructureDetail.Cost.Code == "CARTA").FirstOrDefault();
                // Uses the same previous-month rule as the machine costs. A null or zero result,
                // meaning some paper type had no monthly value, leaves the estimate's paper and
                // surcharge prices as they are.
                totalPaperValue = await BaseHelper._getPaperAmountFromMonthlyValues(dbContext, salesOrderRowId, quantity, paperDetail.Estimate.BomId, paperDetail.Estimate.Date.AddMonths(-1).Month, paperDetail.Estimate.Date.AddMonths(-1).Year);
                if (!totalPaperValue.IsNullOrZero())
                {
                    var surchargeDetail = parsedEstimateDetails.Where(x => x.EstimateStructureDetail.Cost != null && x.EstimateStructureDetail.Cost.Code == "AGGCARTA").FirstOrDefault();
                    if (surchargeDetail != null)
                    {
                        // The surcharge is rescaled in proportion to the paper price change, and
                        // it must use paperDetail.Price before that price is overwritten below.
                        // For example, old paper 200, surcharge 20 and new paper 300 give a
                        // surcharge of 300*20/200 = 30. With an old paper price of zero the ratio
                        // cannot be formed, so the surcharge line is dropped.
                        if (!paperDetail.Price.IsNullOrZero())
                        {
                            surchargeDetail.Price = (totalPaperValue.Value * surchargeDetail.Price) / paperDetail.Price;
                        }
                        else
                        {
                            parsedEstimateDetails.Remove(surchargeDetail);
                        }
                    }

                    paperDetail.Price = totalPaperValue.Value;
                }
            }

            if (parsedEstimateDetails.Any())
            {
                var multiplier = quantity / parsedEstimateDetails.First().Estimate.Quantity;
                return Math.Round(parsedEstimateDetails.Select(x => x.Price).Sum() * multiplier / quantity, 7);
            }

            return null;
        }

        /// <summary>
        /// Loads the estimate's non-deleted details with their structure and cost, without
        /// tracking, in the order the query returns them, and keeps only a middle band. Collection
        /// starts after the second type-186 detail has been passed and stops at the first detail
        /// whose structure id equals that of the highest-Id type-185 detail. Type-185 details are
        /// never kept, and neither are details linked to a DynamicTableRecordId. For example, the
        /// sequence 186, A, 186, B, C, 185 yields B and C.
        /// </summary>
        private static async Task<List<EstimateDetail>> _getParsedEstimateDetails(ErpDatabaseContainer dbContext, int estimateId)
        {
            var parsedEstimateDetails = new List<EstimateDetail>();
            var estimateDetails = await dbContext.EstimateDetails.Include("EstimateStructureDetail").Include("EstimateStructureDetail.Cost").Include("Estimate").Where(x => !x.IsDeleted).Where(x => x.EstimateId == estimateId).AsNoTracking().ToListAsync();
            var trueDivider1AlreadyPassed = false;
            var thenIgnoreNonDividersAgain = false;

            var lastDivider2Id = estimateDetails.OrderByDescending(x => x.Id).Where(x => x.EstimateStructureDetail.TypeId == 185).Select(x => x.EstimateStructureDetailId).FirstOrDefault();
            foreach (var detail in estimateDetails)
            {
                if (detail.EstimateStructureDetailId == lastDivider2Id)
                {
                    break;
                }

                // This test runs before the type-186 check, so the second type-186 detail is not
                // kept itself, while a later non-185 detail, including a third 186, can be.
                if (thenIgnoreNonDividersAgain && detail.EstimateStructureDetail.TypeId != 185)
                {
                    if (!detail.DynamicTableRecordId.HasValue)
                    {
                        parsedEstimateDetails.Add(detail);
                    }
                }

                if (detail.EstimateStructureDetail.TypeId == 186)
                {
                    if (trueDivider1AlreadyPassed)
                    {
                        thenIgnoreNonDividersAgain = true;
                    }
                    else
                    {
                        trueDivider1AlreadyPassed = true;
                    }
                }
            }

            return parsedEstimateDetails;
        }
        /// <summary>
        /// Sums fixed, variable and amortization cost over the machine speeds that CostsHelper
        /// builds for the BOM and quantity. The hours for each machine are StartupTime plus
        /// Time/60, multiplied by that machine's final hourly costs for the given month and year.
        /// For example, StartupTime 0.5 and Time 90 give 2 hours, and FixCost 40 adds 80 to the
        /// fixed total.
        /// </summary>
        private static async Task<(decimal? totalFixValue, decimal? totalVariableValue, decimal? totalAmortizationValue)> _getMachinesAmountFromFinals(ErpDatabaseContainer dbContext, decimal totalQuantity, int bomId, int month, int year)
        {
            var totalFixValue = new decimal();
            var totalVariableValue = new decimal();
            var totalAmortizationValue = new decimal();

            var machineSpeeds = CostsHelper.BuildMachineSpeeds(CostsHelper.GetBomById(bomId, dbContext), totalQuantity, dbContext);

            foreach (var machineProductionSpeed in machineSpeeds)
            {
                var setupHours = machineProductionSpeed.StartupTime;
                decimal? runHours = machineProductionSpeed.Time / 60;

                var lotCost = await dbContext.HourlyMachineFinalCosts.Where(x => x.MachineId == machineProductionSpeed.Machine.Id && x.Year == year && x.Month == month).FirstOrDefaultAsync();
                // A single machine without a final cost record for the month voids all three
                // totals, and the caller then keeps the estimate's own machine prices.
                if (lotCost == null)
                {
                    return (totalFixValue: null, totalVariableValue: null, totalAmortizationValue: null);
                }


                totalFixValue += ((setupHours ?? 0) + (runHours ?? 0)) * lotCost.FixCost;
                totalVariableValue += ((setupHours ?? 0) + (runHours ?? 0)) * lotCost.VariableCost;
                totalAmortizationValue += ((setupHours ?? 0) + (runHours ?? 0)) * lotCost.AmortizationCost;
            }

            return (totalFixValue, totalVariableValue, totalAmortizationValue);
        }
        /// <summary>
        /// Converts the sheet quantity into weights per paper type from the first non-deleted BOM
        /// detail's production quality. Each paper in the callback adds
        /// M2Sheet*grammage*sheets/1000 under its code, so M2Sheet 0.5, grammage 150 and 1000
        /// sheets add 75. Each type's weight is then multiplied by its monthly value, and one type
        /// without a value makes the whole result null.
        /// </summary>
        private static async Task<decimal?> _getPaperAmountFromMonthlyValues(ErpDatabaseContainer dbContext, int salesOrderRowId, decimal totalQuantity, int bomId, int month, int year)
        {
            var totalSheetQuantity = await BaseHelper._getCurrentSheetQuantity(dbContext, salesOrderRowId, bomId, totalQuantity);
            var paperTypeKgs = new Dictionary<string, decimal>();

            var bomDetail = await dbContext.BomDetails.Where(x => x.Bom.Id == bomId && !x.IsDeleted).Include("ProductionQuality").FirstOrDefaultAsync();
            CyroNor.Peltezo.Requests.CostsHelper.IterateQualityPapers(bomDetail.ProductionQuality, (ERP.Database.PaperType paperType, ERP.Database.FluteDefinition fluteDefinition, decimal grammage, decimal rct) =>
            {
                BaseHelper._addPaperType(paperTypeKgs, paperType.Code, ((bomDetail.M2Sheet * grammage * totalSheetQuantity) / 1000));
            });

            decimal totalValue = 0;
            foreach (var paperType in paperTypeKgs.Keys)
            {
                var paperTypeMonthlyValue = await BaseHelper._getPaperTypeMonthlyValue(dbContext, paperType, month, year);
                if (paperTypeMonthlyValue.IsNullOrZero())
                {
                    return null;
                }
                totalValue += paperTypeKgs[paperType] * paperTypeMonthlyValue.Value;
            }

            return totalValue;
        }
        private static async Task<decimal?> _getPaperTypeMonthlyValue(ErpDatabaseContainer dbContext, string paperType, int month, int year)
        {
            // Computes a quantity-weighted average price, total value over total quantity, for the
            // paper type code across the non-deleted products in its ranges, counting only monthly
            // rows with positive quantity. Parameters bind by position: @p0 is the code, @p1 the
            // month and @p2 the year, matching the argument order below.
            var query = @"SELECT SUM(monthlyvalues.Value) / SUM(MonthlyValues.Quantity) AS Price
FROM
    PaperTypes
LEFT JOIN PaperTypeProductRanges on PaperTypes.Id = PaperTypeProductRanges.PaperTypeId AND PaperTypeProductRanges.IsDeleted = 0
LEFT JOIN  MonthlyValues on PaperTypeProductRanges.ProductId = MonthlyValues.ProductId
LEFT JOIN  Products on Products.Id = PaperTypeProductRanges.ProductId
WHERE MonthlyValues.Quantity > 0 and MonthlyValues.Quantity > 0
AND PaperTypeProductRanges.IsDeleted = 0
AND MonthlyValues.IsDeleted = 0
AND PaperTypes.Code = @p0
AND MonthlyValues.Year = @p2
AND MonthlyValues.Month = @p1
GROUP BY MonthlyValues.Year, MonthlyValues.Month, PaperTypes.Id";
            // When the query returns no row, FirstOrDefaultAsync yields 0, which the check below
            // turns into null just like a zero price.
            decimal? monthlyComponentValue = await dbContext.Database.SqlQuery<decimal>(query, paperType, month, year).FirstOrDefaultAsync();
            if (!monthlyComponentValue.IsNullOrZero())
            {
                return monthlyComponentValue;
            }

            return null;
        }
        /// <summary>
        /// Accumulates weight per paper type code, so papers of the same type are summed, and
        /// entries with a null or empty code are skipped.
        /// </summary>
        private static void _addPaperType(Dictionary<string, decimal> paperTypeKgs, string paperType, decimal quantity)
        {
            if (!string.IsNullOrEmpty(paperType))
            {
                if (paperTypeKgs.ContainsKey(paperType))
                {
                    paperTypeKgs[paperType] += quantity;
                }
                else
                {
                    paperTypeKgs.Add(paperType, quantity);
                }
            }
        }
        /// <summary>
        /// Rebuilds how many sheets must enter production to deliver finishedGoodQuantity. It walks
        /// the routing from the last step back to the first, turning each step's output into its
        /// input plus waste, then adds customer and supplier waste to the running total. The BOM's
        /// components are filtered to non-deleted ones with a routing and ordered by routing
        /// Sequence, so the backward loop starts at the final operation.
        /// </summary>
        private static async Task<decimal> _getCurrentSheetQuantity(ErpDatabaseContainer dbContext, int salesOrderRowId, int bomId,
            decimal finishedGoodQuantity)
        {
            var salesOrderRow = await dbContext.SalesOrderRows.Where(x => x.Id == salesOrderRowId).Include("Order").FirstAsync();
            var bom = await dbContext.Boms.Where(x => x.Id == bomId && !x.IsDeleted).Include("BomDetail").Include("BomCOmponents.BomRouting.Machine").AsNoTracking().FirstAsync();
            var bomComponents = bom.BomComponents.Where(x => !x.IsDeleted && x.BomRoutingId.HasValue)
                .OrderBy(x => x.BomRouting.Sequence).ToList();

            // Machines in any of these three configured groups take the corrugator waste percent,
            // and all other machines take the conversion percent.
            var corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            var singleCorrugator =
                AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
            var bagsCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");
            var corrugators = new List<int> { corrugator, singleCorrugator, bagsCorrugator };

            _getSettingWastes(dbContext, bomComponents, out var conversionWastePerMachinePercent,
                out var corrugatorWastePercent);

            var quantity = finishedGoodQuantity;
            for (var index = bomComponents.Count - 1; index >= 0; index--)
            {
                var bomComponent = bomComponents.ElementAt(index);
                var machine = await dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).FirstAsync();

                // A missing or zero NumberIn or NumberOut counts as 1.
                var numberIn = bomComponent.BomRouting.NumberIn.IsNullOrZero() ? 1 : bomComponent.BomRouting.NumberIn;
                var numberOut = bomComponent.BomRouting.NumberOut.IsNullOrZero() ? 1 : bomComponent.BomRouting.NumberOut;

                // The decimal cast keeps the out/in ratio from being integer division. For
                // example, quantity 1000 with 4 out per 1 in needs ceil(1000/4) = 250 inputs, and
                // 1 out per 2 in needs 2000.
                var inputQuantity = Math.Ceiling(quantity / ((decimal)numberOut / numberIn));
                var costCenterWastePercent = await BaseHelper._getMachineWastePercent(dbContext, machine.Id, inputQuantity);

                // Each waste part is rounded up separately. Continuing the example, 250 inputs at
                // a 2% machine waste give 5, and a 3% conversion waste gives ceil(7.5) = 8. With a
                // fixed Waste of 10, the next step receives 250 + 10 + 5 + 8 = 273.
                var percentWaste = Math.Ceiling((inputQuantity / 100) * costCenterWastePercent);
                var wastePerMachine = corrugators.Contains(machine.MachineGroupId)
                    ? Math.Ceiling((inputQuantity / 100) * corrugatorWastePercent)
                    : Math.Ceiling((inputQuantity / 100) * conversionWastePerMachinePercent);

                quantity = inputQuantity + machine.Waste + percentWaste + wastePerMachine;
            }

            var quantityAfterMachines = quantity;

            // Customer waste is based on the quantity after all machines, and supplier waste on
            // the quantity after customer waste, so the two compound in that order. Either can be
            // negative and lower the total.
            var customerWasteValue = await BaseHelper._getCustomerWaste(dbContext, bom, quantity, salesOrderRow.Order.CustomerId);
            quantity = quantityAfterMachines + customerWasteValue;

            var quantityAfterCustomer = quantity;

            var supplierWasteValue = await BaseHelper._getSupplierWaste(dbContext, bom, quantity);
            quantity = quantityAfterCustomer + supplierWasteValue;

            return quantity;
        }
        /// <summary>
        /// Picks the non-deleted lot band with the smallest Quantity that is at least the input
        /// quantity, and falls back to the machine's own WastePercent when no band covers it. For
        /// example, bands of 500 at 3% and 2000 at 2% give 2% for 800 and the machine default for
        /// 2500.
        /// </summary>
        private static async Task<decimal> _getMachineWastePercent(ErpDatabaseContainer dbContext, int machineId, decimal quantity)
        {
            var machine = await dbContext.Machines.Where(x => x.Id == machineId).Include("LotMachineWastes").AsNoTracking()
                .FirstAsync();
            var lotMachineWasteValue = machine.LotMachineWastes.Where(x => !x.IsDeleted).OrderBy(x => x.Quantity)
                .FirstOrDefault(x => x.Quantity >= quantity);

            return lotMachineWasteValue?.WastePercent ?? machine.WastePercent;
        }
        /// <summary>
        /// Splits configured waste percentages across the routing. If any routed machine belongs to
        /// a corrugator group, the corrugator percent is the finished-good setting when there is
        /// exactly one component and the semifinished setting otherwise, and the conversion cycle
        /// percent is shared by the other Count-1 components. Without a corrugator, the corrugator
        /// percent is 0 and the cycle percent is shared by all components, with 0 when there are
        /// none. For example, 6% over 4 components with a corrugator gives 2% each.
        /// </summary>
        public static void _getSettingWastes(ErpDatabaseContainer dbContext, List<BomComponent> bomComponents,
            out decimal conversionWastePerMachinePercent,
            out decimal corrugatorWastePercent)
        {
            var conversionCycleWastePercent = AppSettings.GetValue<decimal>("Estimates.Conversion:CycleWastePercent");
            var corrugatorWastePercentGeneral = AppSettings.GetValue<decimal>("Estimates.Corrugator:SemifinishedWastePercent");
            var corrugatorWastePercentFinishedGood = AppSettings.GetValue<decimal>("Estimates.Corrugator:FinishedGoodWastePercent");

            var corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            var singleCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
            var bagsCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");

            var machineIds = bomComponents.Where(x => x.BomRouting != null && !x.IsDeleted).Select(x => x.BomRouting.MachineId).ToList();
            // Runs synchronously against the database, unlike the awaited queries around it.
            var isCorrugation = dbContext.Machines.Where(x => machineIds.Contains(x.Id)).Select(x => x.MachineGroupId).Distinct().ToList()
                .Any(x => x == corrugator || x == bagsCorrugator || x == singleCorrugator);

            corrugatorWastePercent = isCorrugation
                ? (bomComponents.Count == 1 ? corrugatorWastePercentFinishedGood : corrugatorWastePercentGeneral)
                : decimal.Zero;
            conversionWastePerMachinePercent = isCorrugation
                ? (bomComponents.Count == 1 ? decimal.Zero : conversionCycleWastePercent / (bomComponents.Count - 1))
                : (bomComponents.Count == 0 ? decimal.Zero : conversionCycleWastePercent / bomComponents.Count);
        }
        /// <summary>
        /// Uses the order's customer when one is given and non-zero, and otherwise the BOM's
        /// customer, which must exist because FirstAsync throws. The tolerance percent adds
        /// ceil(quantity/100*percent).
        /// </summary>
        private static async Task<decimal> _getCustomerWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity, int? customerId = null)
        {
            var actualCustomerId = customerId.IsNullOrZero() ? bom.CustomerId : customerId.Value;
            var customer = await dbContext.Customers.Where(x => x.Id == actualCustomerId).AsNoTracking().FirstAsync();

            decimal customerWaste = 0;
            if (customer.MachineWasteTolerancePercent.HasValue)
            {
                var customerWasteInFacePercent = Math.Ceiling((quantity / 100) * customer.MachineWasteTolerancePercent.Value);
                customerWaste += customerWasteInFacePercent;
            }

            if (customer.MachineWasteTolerance.HasValue)
            {
                // Only a negative fixed tolerance is applied, and only when quantity exceeds its
                // magnitude, so it reduces the waste. For example, quantity 1000, 2% and a
                // tolerance of -50 give 20 - 50 = -30. A positive tolerance is ignored.
                if (customer.MachineWasteTolerance.Value < 0)
                {
                    var negativeValue = customer.MachineWasteTolerance.Value * -1;
                    if (quantity > negativeValue)
                    {
                        customerWaste += customer.MachineWasteTolerance.Value;
                    }
                }
            }

            return customerWaste;
        }
        /// <summary>
        /// Finds the supplier through the first non-deleted supplier reference of the BOM detail's
        /// production quality product, and returns 0 when there is no such product or supplier. The
        /// percent and negative-tolerance rules match the customer waste, but these queries run
        /// synchronously.
        /// </summary>
        private static async Task<decimal> _getSupplierWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity)
        {
            decimal supplierWaste = 0;
            if (!bom.BomDetail.ProductionQualityProductId.IsNullOrZero())
            {
                var supplierId = dbContext.ProductSupplierReferences.Where(x => !x.IsDeleted && x.ProductId == bom.BomDetail.ProductionQualityProductId)
                    .Select(x => x.SupplierId).FirstOrDefault();
                if (!supplierId.IsNullOrZero())
                {
                    var supplier = dbContext.Suppliers.Where(x => x.Id == supplierId).AsNoTracking().First();
                    if (supplier.InboundSheetsTolerancePercent.HasValue)
                    {
                        var supplierWasteInFacePercent = Math.Ceiling((quantity / 100) * supplier.InboundSheetsTolerancePercent.Value);
                        supplierWaste += supplierWasteInFacePercent;
                    }

                    if (supplier.InboundSheetsTolerance.HasValue)
                    {
                        if (supplier.InboundSheetsTolerance.Value < 0)
                        {
                            var negativeValue = supplier.InboundSheetsTolerance.Value * -1;
                            if (quantity > negativeValue)
                            {
                                supplierWaste += supplier.InboundSheetsTolerance.Value;
                            }
                        }
                    }
                }
            }

            return supplierWaste;
        }
    }
}
