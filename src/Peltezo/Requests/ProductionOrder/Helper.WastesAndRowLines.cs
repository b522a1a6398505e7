/*
 * Works out how many sheets must enter production to deliver a requested finished-good quantity,
 * and builds the expense and produced-line bodies for a production order row.
 * _getCurrentSheetQuantity walks the BOM routing from its last step back to its first. At each
 * step it turns the needed output into the needed input and adds that machine's waste, using
 * _getMachineWastePercent and the percentages from _getSettingWastes. It then adds the customer's
 * tolerance and the sheet supplier's tolerance on top. The two builders read the business-unit
 * setting to pick SKU prefixes, consumable lines and measure units for the lines they return or
 * append.
 */
#region using directives

using CyroNor.Peltezo.Objects.ProductionOrder;
using ERP.Database;
using ERP.Database.Enumerators;
using ERP.Domain.Components;
using ERP.Domain.Utilities.MathExtensions;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

#endregion

namespace CyroNor.Peltezo.Requests.ProductionOrder
{
    public partial class Helper
    {
        #region Methods

        private static async Task<decimal> _getCurrentSheetQuantity(ErpDatabaseContainer dbContext, int productionOrderRowId, decimal finishedGoodQuantity)
        {
            // The row is loaded with its Order because the order's CustomerId is needed later for
            // the customer waste; FirstAsync throws when no row has this id.
            ProductionOrderRow productionOrderRow = await dbContext.ProductionOrderRows.Where(x => x.Id == productionOrderRowId).Include("Order").FirstAsync();
            
            // Takes the first non-deleted BOM of the row's product, with routings and machines
            // included; a product with no such BOM makes FirstAsync throw.
            Bom bom = await dbContext.Boms
                .Where(x => 
                    x.ProductId == productionOrderRow.ProductId
                    && !x.IsDeleted)
                .Include("BomDetail")
                .Include("BomComponents.BomRouting.Machine")
                .AsNoTracking()
                .FirstAsync();

            // Only non-deleted components that have a routing step take part, ordered by ascending
            // Sequence so the last element is the final operation.
            List<BomComponent> bomComponents = bom.BomComponents.Where(x => !x.IsDeleted && x.BomRoutingId.HasValue).OrderBy(x => x.BomRouting.Sequence).ToList();

            int corrugator =    AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            int singleCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
            int bagsCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");

            // Machine group ids that count as corrugators; a step on one of these groups gets the
            // corrugator percentage instead of the per-machine conversion percentage.
            List<int> corrugators = new List<int>() { corrugator, singleCorrugator, bagsCorrugator};

            // The settings percentages are worked out once from the filtered component list, so
            // its count decides how the conversion waste is split.
            _getSettingWastes(dbContext, bomComponents, out decimal conversionWastePerMachinePercent, out decimal corrugatorWastePercent); 
            
            decimal quantity = finishedGoodQuantity;

            // Iterates from the final operation backwards, so quantity always holds the output the
            // current step must deliver to the step after it.
            for (int index = bomComponents.Count - 1; index >= 0 ; index--)
            {
                BomComponent bomComponent = bomComponents.ElementAt(index);

                Machine machine = await dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).FirstAsync();

                // A null or zero NumberIn or NumberOut is treated as 1, which keeps the ratio
                // below from dividing by zero.
                int numberIn = ((int?)bomComponent.BomRouting.NumberIn).IsNullOrZero() ? 1 : bomComponent.BomRouting.NumberIn;
                int numberOut = ((int?)bomComponent.BomRouting.NumberOut).IsNullOrZero() ? 1 : bomComponent.BomRouting.NumberOut;

                // Input is quantity × numberIn / numberOut, rounded up; for example, 1000 pieces
                // at NumberOut 4 and NumberIn 1 need ceil(1000 / 4) = 250 inputs.
                decimal inputQuantity = Math.Ceiling((decimal)(quantity  / ((decimal)numberOut / (decimal)numberIn)));

                // The waste tier is chosen by the input quantity of this step, not by the
                // finished-good quantity.
                decimal machineWasteByPercent = await _getMachineWastePercent(dbContext, machine.Id, inputQuantity);

                decimal machineWasteQuantityByPercent = Math.Ceiling(inputQuantity / 100 * machineWasteByPercent);
                
                // Exactly one settings percentage applies per step, chosen by the machine group:
                // for example, 250 inputs at 3% gives ceil(2.5 × 3) = 8.
                decimal machineWasteByQuantity = corrugators.Contains(machine.MachineGroupId) ? 
                    Math.Ceiling((decimal)(inputQuantity / 100) * (decimal)(corrugatorWastePercent)) 
                    : Math.Ceiling((decimal)(inputQuantity / 100) * (decimal)(conversionWastePerMachinePercent));

                // The step's requirement becomes input plus the machine's fixed Waste plus both
                // rounded-up percentage wastes; with Waste 10 and 2% tier waste (5), 250 + 10 + 5
                // + 8 = 273 becomes the output needed from the previous step.
                quantity = inputQuantity + machine.Waste + machineWasteQuantityByPercent + machineWasteByQuantity;
            }

            decimal currentQuantity = quantity;
            // Customer and supplier helpers return only the extra amount, so each is added to the
            // running quantity; the supplier percentage is taken on the total that already
            // includes the customer amount.
            decimal currentCustomerQuantity = await _getCustomerWaste(dbContext, bom, quantity, productionOrderRow.Order.CustomerId);
            quantity = currentQuantity + currentCustomerQuantity;

            currentQuantity = quantity;
            decimal supplierQuantity = await _getSupplierWaste(dbContext, bom, quantity);
            quantity = currentQuantity + supplierQuantity;

            return quantity;
        }

        private static async Task<decimal> _getMachineWastePercent(ErpDatabaseContainer dbContext, int machineId, decimal quantity)
        {
            Machine machine = await dbContext.Machines.Where(x => x.Id == machineId).Include("LotMachineWastes").AsNoTracking().FirstAsync();

            // Picks the smallest non-deleted lot tier whose Quantity is at least the requested
            // quantity; with tiers 500 and 1000, a quantity of 700 uses the 1000 tier.
            LotMachineWaste lotMachineWaste = machine.LotMachineWastes.Where(x => !x.IsDeleted).OrderBy(x => x.Quantity).FirstOrDefault(x => x.Quantity >= quantity);
            // Above the largest tier, or with no tiers, the machine's own WastePercent is used.
            if (lotMachineWaste == null)
                return machine.WastePercent;

            return lotMachineWaste.WastePercent;
        }

        /// <param name="conversionWastePerMachinePercent">Conversion waste % for each cnoversion machine</param>
        /// <param name="corrugatorWastePercent">Corrugator waste % (extra percentage for corrugated machine) </param>
        public static void _getSettingWastes(ErpDatabaseContainer dbContext, List<BomComponent> bomComponents,
            out decimal conversionWastePerMachinePercent, out decimal corrugatorWastePercent)
        {
            // Three percentages are read from settings: the conversion cycle waste, and the
            // corrugator waste for semifinished and for finished goods.
            decimal conversionCycleWastePercent = AppSettings.GetValue<decimal>("Estimates.Conversion:CycleWastePercent");

            decimal corrugatorSemifinishedWastePercent = AppSettings.GetValue<decimal>("Estimates.Corrugator:SemifinishedWastePercent");

            decimal corrugatorFinishedGoodWastePercent = AppSettings.GetValue<decimal>("Estimates.Corrugator:FinishedGoodWastePercent");

            int corrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
            int singleCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
            int bagsCorrugator = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");

            List<int> machineIds = bomComponents.Where(x => x.BomRouting != null && !x.IsDeleted).Select(x => x.BomRouting.MachineId).ToList();
            // The distinct machine groups of all routed, non-deleted components are fetched, and
            // any corrugator group among them switches both outputs to their corrugator variants.
            bool usesCorrugator = dbContext.Machines
                .Where(x =>
                    machineIds.Contains(x.Id)
                )
                .Select(x => x.MachineGroupId)
                .Distinct()
                .ToList()
                .Any(x => x == corrugator || x == bagsCorrugator || x == singleCorrugator);

            // With a corrugator, a single-component BOM uses the finished-good percentage and a
            // longer one uses the semifinished percentage; without one the corrugator share is
            // zero.
            corrugatorWastePercent = usesCorrugator ? bomComponents.Count == 1 ? corrugatorFinishedGoodWastePercent : corrugatorSemifinishedWastePercent : decimal.Zero;

            // The cycle percentage is spread over the non-corrugator steps. With a corrugator and
            // 3 components, 6% becomes 3% per machine, and a lone corrugator step gets zero.
            // Without a corrugator, 3 components get 2% each, and an empty list gets zero.
            conversionWastePerMachinePercent = usesCorrugator ? 
                (bomComponents.Count == 1 ? decimal.Zero : conversionCycleWastePercent / (bomComponents.Count - 1))
                : (bomComponents.Count == 0 ? decimal.Zero : conversionCycleWastePercent / bomComponents.Count);
        }
  
        private static async Task<decimal> _getCustomerWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity, int? customerId = null)
        {
            // A null or zero customer id falls back to the BOM's own customer.
            int actualCustomerId = customerId.IsNullOrZero() ? bom.CustomerId : customerId.Value;

            ERP.Database.Customer customer = await dbContext.Customers.Where(x => x.Id == actualCustomerId).AsNoTracking().FirstAsync();

            decimal result = 0m;
            // The percentage part is rounded up per call: 273 at 5% gives ceil(13.65) = 14.
            if (customer.MachineWasteTolerancePercent.HasValue)
            {
                //Get percent of total machine waste
                decimal currentPercent = Math.Ceiling((decimal)(quantity / 100) * (decimal)customer.MachineWasteTolerancePercent.Value);
                result += currentPercent;
            }
            // Only a negative fixed tolerance has an effect, and only when the quantity exceeds
            // its magnitude; it then lowers the result, so -10 turns 14 into 4. A positive value
            // is ignored.
            if (customer.MachineWasteTolerance.HasValue)
                if (customer.MachineWasteTolerance.Value < 0)
                {
                    if (quantity  > (decimal)(customer.MachineWasteTolerance.Value * -1))
                    {
                        result += (decimal)customer.MachineWasteTolerance.Value;
                    }
                }

            return result;
        }

        private static async Task<decimal> _getSupplierWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity)
        {
            // Supplier tolerance applies only when the BOM detail names a production-quality
            // product; otherwise the method returns zero.
            if (!bom.BomDetail.ProductionQualityProductId.IsNullOrZero())
            {
                // The first non-deleted supplier reference for that product is used;
                // FirstOrDefault yields 0 when there is none, which leads to a zero result.
                int supplierId = dbContext.ProductSupplierReferences
                    .Where(x => 
                        !x.IsDeleted && 
                        x.ProductId == bom.BomDetail.ProductionQualityProductId)
                    .Select(x => x.SupplierId)
                    .FirstOrDefault();

                if (!((int?)supplierId).IsNullOrZero())
                {
                    ERP.Database.Supplier customer = dbContext.Suppliers.Where(x => x.Id == supplierId).AsNoTracking().First();

                    decimal result = 0m;
                    // The same rules as the customer tolerance apply here: a rounded-up
                    // percentage, plus a negative fixed amount once the quantity exceeds its
                    // magnitude.
                    if (customer.InboundSheetsTolerancePercent.HasValue)
                    {
                        //Get percent of total machine waste
                        decimal currentPercent = Math.Ceiling((decimal)(quantity / 100) * (decimal)customer.InboundSheetsTolerancePercent.Value);
                        result += currentPercent;
                    }
                    if (customer.InboundSheetsTolerance.HasValue)
                        if (customer.InboundSheetsTolerance.Value < 0)
                        {
                            if (quantity > (decimal)(customer.InboundSheetsTolerance.Value * -1))
                            {
                                result += (decimal)customer.InboundSheetsTolerance.Value;
                            }
                        }

                    return result;
                }
            }

            return decimal.Zero;
        }
  
        private static async Task _buildExpensedRowLines(ProductionOrderRow productionOrderRow, decimal producedQuantity, Body productionOrderBody, ErpDatabaseContainer dbContext, decimal ratio, int? machineId)
        {
            List<PeltezoException> rowsExceptions = new List<PeltezoException>();

            Bom bom = CostsHelper.GetBom(productionOrderRow.ProductId, dbContext);

            // The machine speed list supplies the time per machine for producedQuantity; it drives
            // the labour lines added after the switch.
            List<MachineProductionSpeed> machineProductionSpeeds = CostsHelper.BuildMachineSpeeds(bom, producedQuantity, dbContext);

            string prefix = string.Empty;

            string minutesGuid = BaseHelper.GetMeasureUnitGuid("MIN");
            string inkGuid = BaseHelper.GetMeasureUnitGuid("BOB");
            
            int corrugatedSheetProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:CorrugatedSheet");
            int foldingCartonProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:FoldingCarton"); 
            int colorProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color");
            int paintProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Paint");
            int printedSheetProductTypeId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:PrintedSheet");
            string businessUnit = BaseHelper.GetBusinessUnit();
            // The business unit decides the SKU prefix and the consumables added. Any other value
            // leaves the prefix empty, so machine SKUs then start with "-".
            switch (businessUnit)
            {
                case "Packaging":
                    prefix = "PKG";

                    // In Packaging every requirement is added except those whose material type is
                    // sheet, carton, color, paint or printed sheet; here the SKU argument is null.
                    List<int> excludedTypes = new List<int>() { corrugatedSheetProductTypeId, foldingCartonProductTypeId, colorProductTypeId, paintProductTypeId, printedSheetProductTypeId };
                    
                    await AddRequirement(null, inkGuid, ratio, dbContext, productionOrderRow.Id,
                        x => !excludedTypes.Contains(x.Product.ProductGroup.Material.ProductTypeId), productionOrderBody);
                    break;

                case "Bolsas y Sacos":
                    prefix = "BOSA";
                    // Bolsas y Sacos adds only color-type requirements, under the fixed SKU
                    // BOSA-TINTA.
                    List<int> includedTypes = new List<int>() { colorProductTypeId };
                    await AddRequirement("BOSA-TINTA", inkGuid, ratio, dbContext, productionOrderRow.Id, 
                        x => includedTypes.Contains(x.Product.ProductGroup.Material.ProductTypeId), productionOrderBody);
                    break;

                case "Corrugado":
                    prefix = "CORR";
                    // Corrugado computes ink and adhesive directly from the BOM's m² per unit
                    // times the produced quantity, times the cost constant and the 6.96 factor,
                    // rather than from requirements.
                    productionOrderBody.expenseLines.Add(new ExpenseLine()
                    {
                        sku = "CORR-TINTA",
                        unitOfMeasureGuid = inkGuid,
                        quantity = CostsHelper.GetM2UnitFromBom(productionOrderRow.ProductId, dbContext) * producedQuantity * CostsHelper.M2InkCost * 6.96m
                    });
                    productionOrderBody.expenseLines.Add(new ExpenseLine()
                    {
                        sku = "CORR-ADH",
                        unitOfMeasureGuid = inkGuid,
                        quantity = CostsHelper.GetM2UnitFromBom(productionOrderRow.ProductId, dbContext) * producedQuantity * CostsHelper.GlueCostPerUnit * 6.96m
                    });
                    break;
            }

            // When machineId is given, machines up to and including that one are skipped, and
            // lines start from the next machine; if the id never appears, no machine lines are
            // added.
            bool skipMachines = machineId.HasValue;
            foreach (MachineProductionSpeed machineProductionSpeed in machineProductionSpeeds)
            {
                if (skipMachines)
                {
                    if (machineProductionSpeed.Machine.Id == machineId)
                        skipMachines = false;
                    continue;
                }

                // StartupTime is multiplied by 60 and added to Time, so it must be set for every
                // machine reached; the result is the minutes reported.
                decimal currentTime = machineProductionSpeed.Time + (decimal)machineProductionSpeed.StartupTime.Value * 60;
                // Each machine gets three lines with the same minutes, differing only in their
                // MOD, CVI and DEP suffixes.
                productionOrderBody.expenseLines.Add(new ExpenseLine()
                {
                    sku = prefix + "-" + machineProductionSpeed.Machine.Code + "-MOD",
                    quantity = currentTime,
                    unitOfMeasureGuid = minutesGuid
                });
                productionOrderBody.expenseLines.Add(new ExpenseLine()
                {
                    sku = prefix + "-" + machineProductionSpeed.Machine.Code + "-CVI",
                    quantity = currentTime,
                    unitOfMeasureGuid = minutesGuid
                });
                productionOrderBody.expenseLines.Add(new ExpenseLine()
                {
                    sku = prefix + "-" + machineProductionSpeed.Machine.Code + "-DEP",
                    quantity = currentTime,
                    unitOfMeasureGuid = minutesGuid
                });
            }

            // Collected row errors are raised together as one PeltezoExceptions after all lines
            // have been built.
            if (rowsExceptions.Any())
            {
                throw new PeltezoExceptions(rowsExceptions);
            }
        }

        private static async Task<ProducedLine> _buildProducedRowBody(ProductionOrderRow productionOrderRow, List<Pallet> pallets, ErpDatabaseContainer dbContext, bool includeProductGuid)
        {
            // Extract total quantity from Pallets list
            decimal totalQuantity = pallets.Select(x => x.Quantity).DefaultIfEmpty(decimal.Zero).Sum();

            // The lot name is the order's document number, a dot, and RowNumber + 1 padded to two
            // digits; RowNumber 4 gives ".05". The product guid is left empty unless
            // includeProductGuid is set.
            ProducedLine producedLine = new ProducedLine()
            {
                productGuid = includeProductGuid ? await Api.GetProductGuid(productionOrderRow.ProductId, true) : string.Empty,
                lotName = $"{productionOrderRow.Order.DocumentNumber}.{(productionOrderRow.RowNumber + 1).ToString("00")}",
                unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid(productionOrderRow.Product.MainMeasureUnit.ExternalCode.Trim()),
                quantity = totalQuantity
            };
            string businessUnit = BaseHelper.GetBusinessUnit();
            // For some product categories in these business units the produced quantity is
            // reported in KG instead of the product's main unit; other units keep the main unit.
            switch (businessUnit)
            {
                case "Bolsas y Sacos":
                    List<int> filmTypeIds = new List<int>() { 199, 204 };
                    if (filmTypeIds.Contains(productionOrderRow.Product.ProductCategoryId.GetValueOrDefault()))
                    {
                        producedLine.unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid("KG");
                    }
                    break;
                case "Corrugado":
                    List<int> laminationIds = new List<int>() { 137 };
                    if (laminationIds.Contains(productionOrderRow.Product.ProductCategoryId.GetValueOrDefault()))
                    {
                        producedLine.unitOfMeasureGuid = BaseHelper.GetMeasureUnitGuid("KG");
                    }
                    break;
            }

            return producedLine;
        }

        #endregion
    }
}
