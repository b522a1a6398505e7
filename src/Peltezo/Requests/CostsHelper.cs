/*
 * Estimates, for a bill of materials routed across machines, how much each step must produce, how
 * fast each machine runs and how long it takes to set up. It reads percentages and lookup ids from
 * AppSettings and rows through Entity Framework. IterateBomComponentsAndGetQuantities walks the
 * routed steps from last to first, growing the quantity by each step's in/out ratio and wastes,
 * and adds customer and supplier tolerances before it reports the first step. BuildMachineSpeeds
 * feeds that walk into unit conversion and then into the recursive CalculateSpeed, which applies a
 * tree of conditional MachineAdjustments. Grammage, flute and material helpers supply the values
 * those conditions compare.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.Peltezo.Requests
{
    /// <summary>
    /// Has only static members and no fields, so every call reads its settings and rows afresh.
    /// Some helpers use the caller's context. GetMachineWastePercent, CalculateCorrugatorQuantity,
    /// GetFlutes and IterateQualityPapers open their own from
    /// ConnectionStringsManager.SelectedConnectionString, so the entities they load are not tracked
    /// by the caller's context.
    /// </summary>
    public class CostsHelper
    {
        /// <summary>
        /// Each of these properties calls AppSettings.GetValue on every read and caches nothing, so
        /// a changed setting is seen on the next access. The waste values are percentages, and
        /// callers divide by 100 before multiplying. This one is a total conversion waste that
        /// GetSettingWastes spreads evenly over the non-corrugator steps.
        /// </summary>
        public static decimal ConversionCycleWastePercent => AppSettings.GetValue<decimal>("Estimates.Conversion:CycleWastePercent");
        /// <summary>
        /// GetSettingWastes uses this corrugator percent when the bom has more than one routed
        /// step, and the finished-good percent below when the corrugator is the only step.
        /// </summary>
        public static decimal CorrugatorSemifinishedWastePercent => AppSettings.GetValue<decimal>("Estimates.Corrugator:SemifinishedWastePercent");
        public static decimal CorrugatorFinishedGoodWastePercent => AppSettings.GetValue<decimal>("Estimates.Corrugator:FinishedGoodWastePercent");
        public static decimal GlueCostPerUnit => AppSettings.GetValue<decimal>("Estimates.GlueCostPerUnit");
        public static decimal M2InkCost => AppSettings.GetValue<decimal>("Estimates.M2InkCost");
        public static decimal M2PaintCost => AppSettings.GetValue<decimal>("Estimates.M2PaintCost");


        /// <summary>
        /// Returns one entry per routed step in ascending Sequence order. The iterator calls back
        /// from the last step to the first, and each entry is inserted at index 0. For steps 0, 1
        /// and 2 the calls arrive as 2, 1, 0 and the list ends as [0, 1, 2]. Each machine quantity
        /// passed in already includes that step's wastes, and the first step's quantity also
        /// includes the customer and supplier tolerances.
        /// </summary>
        public static List<MachineProductionSpeed> BuildMachineSpeeds(Bom bom, decimal quantity, ErpDatabaseContainer dbContext)
        {
            var machineProductionSpeeds = new List<MachineProductionSpeed>();
			IterateBomComponentsAndGetQuantities(dbContext, bom, quantity, (bomComponent, machine, machineQuantity) =>
			{
				// A bom with no routed component gets one last call with no machine: it has no
				// machine entry.
				if (machine == null) return;
                // Speed and minimum production time start from the machine's own values, and
                // CalculateSpeed then rewrites both through ref as matching adjustments apply.
                var speed = (decimal)machine.Speed;
                var minimumProductionTime = machine.MinimumProductionTime;
				
				// Only root production adjustments (those with no parent) are fetched here, in
				// Sequence order. CalculateSpeed loads the children of whichever one matches and
				// recurses into them.
				var machineAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == machine.Id && x.IsProductionAdjustment == true && x.FatherMachineAdjustmentId == null && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
				// Converts the step quantity into the unit the machine's speed is measured in,
				// such as pallets or linear length. Passing null as the fixed height lets a
				// corrugator choose its own best height. For every other machine group the height
				// stays null.
				var productionQuantity = GetMachineProductionQuantityPerSpeedMeasureUnit(bom, bomComponent, machine, machineQuantity, null, out var height);
				// The converted quantity, not the piece count, is what Quantity conditions in the
				// adjustments are compared against.
				CalculateSpeed(bom, ref speed, ref minimumProductionTime, machineAdjustments, bomComponent, dbContext, productionQuantity);
				// Set-up time is computed separately from the non-production adjustments, so the
				// speed changes above do not affect it. CombinationHeight is present only for a
				// main corrugator step.
				machineProductionSpeeds.Insert(0, new MachineProductionSpeed(machine, speed, minimumProductionTime, productionQuantity, machineQuantity, bomComponent.BomRouting.MachineProcessingId, GetMachineStartUpTimeQuantity(bom, bomComponent, dbContext), height?.CombinationHeight));
			});
            return machineProductionSpeeds;
		}

		
		/// <summary>
		/// Walks the routed steps from last to first. It treats quantity as the output the current
		/// step must deliver and replaces it with the input that step needs. The callback gets each
		/// step's own input quantity. The first step's call is held back until customer and
		/// supplier tolerances have been added, so only that call carries them. The return value is
		/// that final first-step quantity. A customerId that is null or zero falls back to the
		/// bom's customer.
		/// </summary>
		public static decimal IterateBomComponentsAndGetQuantities(ErpDatabaseContainer dbContext, Bom bom, decimal quantity, Action<BomComponent, Machine, decimal> callbackAction = null, int? customerId = null)
		{
			// Machines in any of these three groups count as corrugators when the loop chooses
			// which setting waste percent applies to a step.
			var corrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
			var singleCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
			var bagsCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");
			var corrugatorGroups = new List<int>() { corrugatorId, singleCorrugatorId, bagsCorrugatorId };
			// Unrouted and deleted components are dropped and the rest are ordered by routing
			// Sequence. Index 0 is then the first production step, and the last index is the step
			// that delivers the requested quantity.
			var bomComponents = bom.BomComponents.Where(x => x.BomRoutingId != null && x.IsDeleted == false).OrderBy(x => x.BomRouting.Sequence).ToList();
			Machine firstMachine = null;
			BomComponent firstBomComponent = null;

			// The two setting percentages depend on the whole step list, meaning its size and
			// whether it holds a corrugator. They are therefore computed once before the loop
			// rather than per step.
			GetSettingWastes(dbContext, bomComponents, out var conversionWastePerMachinePercent, out var corrugatorWastePercent);
			
			// The loop runs backwards because each step's input depends on what the following step
			// consumes, so the last step has to be computed first.
			for (var i = (bomComponents.Count - 1); i >= 0; i--)
			{
				var bomComponent = bomComponents.ElementAt(i);
				// First throws when the routing points to a machine row that is not in the
				// context.
				var machine = dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).First();

				// Null or zero in/out counts are read as 1. This keeps the ratio below defined and
				// leaves the quantity unchanged for steps with no split.
				var numberIn = MathExtensions.IsNullOrZero(bomComponent.BomRouting.NumberIn) ? 1 : bomComponent.BomRouting.NumberIn;
				var numberOut = MathExtensions.IsNullOrZero(bomComponent.BomRouting.NumberOut) ? 1 : bomComponent.BomRouting.NumberOut;

				// Turns the step's output into its input: the output divided by out-per-in,
				// rounded up. The cast stops numberOut/numberIn from being integer division. With
				// 1000 pieces, NumberOut 3 and NumberIn 2, the result is ceil(1000 / 1.5) = 667.
				var numberOutQuantity = Math.Ceiling(quantity / ((decimal)numberOut / numberIn));

				// The lot waste is looked up for the quantity after the ratio is applied but
				// before any waste is added.
				var machineWastePercent = GetMachineWastePercent(machine.Id, numberOutQuantity);
				// Each waste part is rounded up on its own. Take 500 pieces, a machine fixed Waste
				// of 20, a lot percent of 3 and a conversion percent of 2. The two percents give
				// 15 and 10, so quantity becomes 500 + 20 + 15 + 10 = 545.
				var machinePlusWaste = Math.Ceiling(numberOutQuantity / 100 * machineWastePercent);
				// A corrugator step takes the corrugator percent and every other step takes its
				// share of the conversion percent. GetSettingWastes returns zero for whichever one
				// does not apply.
				var plusCanalValue = corrugatorGroups.Contains(machine.MachineGroupId)
					? Math.Ceiling(numberOutQuantity / 100 * corrugatorWastePercent)
					: Math.Ceiling(numberOutQuantity / 100 * conversionWastePerMachinePercent);

				// Overwriting quantity chains the steps: this input becomes the output that the
				// previous step, visited next, must deliver.
				quantity = numberOutQuantity + machine.Waste + (machinePlusWaste) + plusCanalValue;

				// Every step except the first reports at once. The first is only remembered, so it
				// can be reported after the tolerances below have been added.
				if (i > 0)
				{
					callbackAction?.Invoke(bomComponent, machine, quantity);
					continue;
				}
				firstMachine = machine;
				firstBomComponent = bomComponent;
			}
			//Sommo quantità Customer
			quantity += _getCustomerWaste(dbContext, bom, quantity, customerId);
			//Sommo quantità Supplier
			quantity += _getSupplierWaste(dbContext, bom, quantity);

			// With no routed components, both values are still null here. The callback then
			// receives nulls together with the input quantity plus tolerances, and
			// BuildMachineSpeeds returns early on the null machine.
			callbackAction?.Invoke(firstBomComponent, firstMachine, quantity);

			// Callers that only need the first-step quantity can pass no callback and use this
			// value.
			return quantity;
		}
        
        /// <summary>
        /// Runs the same backward quantity walk as IterateBomComponentsAndGetQuantities, but only
        /// to call manageSubContractor for steps that have a subcontractor work and a non-zero
        /// product. No customer or supplier tolerance is added, and nothing is returned.
        /// </summary>
        public static void IterateBomSubcontractorWorks(ErpDatabaseContainer dbContext, Bom bom, decimal quantity, Action<BomComponent, decimal> manageSubContractor)
		{
			var corrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
			var singleCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
			var bagsCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");
			var corrugatorGroups = new List<int>() { corrugatorId, singleCorrugatorId, bagsCorrugatorId };
			var bomComponents = bom.BomComponents.Where(x => x.BomRoutingId != null && x.IsDeleted == false).OrderBy(x => x.BomRouting.Sequence).ToList();

			GetSettingWastes(dbContext, bomComponents, out var conversionWastePerMachinePercent, out var corrugatorWastePercent);
			
			for (var i = (bomComponents.Count - 1); i >= 0; i--)
			{
				var bomComponent = bomComponents.ElementAt(i);
				var machine = dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).First();

				var numberIn = MathExtensions.IsNullOrZero(bomComponent.BomRouting.NumberIn) ? 1 : bomComponent.BomRouting.NumberIn;
				var numberOut = MathExtensions.IsNullOrZero(bomComponent.BomRouting.NumberOut) ? 1 : bomComponent.BomRouting.NumberOut;

				// The check runs before this step's quantity is expanded. The subcontractor
				// therefore receives the step's output quantity, which is what the following step
				// needs, not its input with wastes.
				if (bomComponent.BomRouting.SubcontractorWorkId.HasValue && !bomComponent.ProductId.IsNullOrZero())
				{
					manageSubContractor.Invoke(bomComponent, quantity);
				}

				var numberOutQuantity = Math.Ceiling(quantity / ((decimal)numberOut / numberIn));

				var machineWastePercent = GetMachineWastePercent(machine.Id, numberOutQuantity);
				var machinePlusWaste = Math.Ceiling( numberOutQuantity / 100 * machineWastePercent);
				var plusCanalValue = corrugatorGroups.Contains(machine.MachineGroupId)
					? Math.Ceiling( numberOutQuantity / 100 * corrugatorWastePercent)
					: Math.Ceiling( numberOutQuantity / 100 * conversionWastePerMachinePercent);

				// Uses the same chaining as IterateBomComponentsAndGetQuantities. The two formulas
				// have to match for the two walks to agree on quantities.
				quantity = numberOutQuantity + machine.Waste + (machinePlusWaste) + plusCanalValue;
			}
			
		}
		
		/// <summary>
		/// Picks the two setting percentages from two facts: whether any routed machine is a
		/// corrugator, and how many components the list holds. With a corrugator and one component,
		/// the result is the finished-good percent and no conversion waste. With a corrugator and n
		/// components, it is the semifinished percent plus the cycle percent split over the n-1
		/// other steps, so 6 over four steps gives 2 each. Without a corrugator, corrugator waste
		/// is zero and the cycle percent is split over all n, or is zero for an empty list.
		/// </summary>
		public static void GetSettingWastes(ErpDatabaseContainer dbContext, List<BomComponent> bomComponents, out decimal conversionWastePerMachinePercent, out decimal corrugatorWastePercent) {
			var corrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
			var singleCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
			var bagsCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");
			// Machine ids come from the passed components. The group ids are then loaded once from
			// the database, de-duplicated, and checked against the three corrugator groups in
			// memory.
			var machineIds = bomComponents.Where(x => x.BomRouting != null && x.IsDeleted == false).Select(x => x.BomRouting.MachineId).ToList();
			var containsCorrugator = dbContext.Machines.Where(x => machineIds.Contains(x.Id)).Select(x => x.MachineGroupId).Distinct().ToList().Any(x => x == corrugatorId || x == bagsCorrugatorId || x == singleCorrugatorId);
			corrugatorWastePercent = containsCorrugator ? bomComponents.Count == 1 ? CorrugatorFinishedGoodWastePercent : CorrugatorSemifinishedWastePercent : decimal.Zero;
			conversionWastePerMachinePercent = containsCorrugator ? bomComponents.Count == 1
				? decimal.Zero
				: ConversionCycleWastePercent /
				  (bomComponents.Count - 1) : bomComponents.Count == 0 ? decimal.Zero : ConversionCycleWastePercent / bomComponents.Count;
		}

		/// <summary>
		/// Visits routed, non-deleted components from the last Sequence to the first, with their
		/// machine and no quantity math. First throws if a routing's machine is missing.
		/// </summary>
		public static void IterateReversedBomComponents(ErpDatabaseContainer dbContext, Bom bom, Action<BomComponent, Machine> callbackAction)
		{
			var bomComponents = bom.BomComponents.Where(x => x.BomRoutingId != null && x.IsDeleted == false).OrderBy(x => x.BomRouting.Sequence).ToList();
			for (var i = (bomComponents.Count - 1); i >= 0; i--)
			{
				var bomComponent = bomComponents.ElementAt(i);
				var machine = dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).First();
				callbackAction.Invoke(bomComponent, machine);
			}
		}

		/// <summary>
		/// Computes the customer's addition to the first-step quantity. The percent tolerance adds
		/// ceil(quantity/100 * percent). The absolute tolerance is used only when it is negative
		/// and smaller in size than the quantity, and then it lowers the total. A positive absolute
		/// tolerance adds nothing. For 1000 pieces, 2 percent and -50, the result is 20 - 50 = -30.
		/// </summary>
		private static decimal _getCustomerWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity, int? customerId = null)
		{
			// A null or zero customerId falls back to the bom's customer. First throws if that
			// customer row is missing.
			var actualCustomerId = customerId.IsNullOrZero() ? bom.CustomerId : customerId.Value;
			var customer = dbContext.Customers.Where(x => x.Id == actualCustomerId).AsNoTracking().First();
			var customerWaste = decimal.Zero;
			
			if (customer.MachineWasteTolerancePercent != null)
			{
				// The percent tolerance is rounded up: 1000 pieces at 2.5 percent add 25, and 1001
				// pieces add 26.
				var tolerance = Math.Ceiling((quantity / 100) * (decimal)customer.MachineWasteTolerancePercent.Value);
				customerWaste += tolerance;
			}
			if (customer.MachineWasteTolerance != null)
			{
				if (customer.MachineWasteTolerance.Value < 0)
				{
					// This guard stops the subtraction from taking the whole quantity to zero or
					// below. With 1000 pieces and a tolerance of -1200, this part stays at zero.
					if (quantity > (customer.MachineWasteTolerance.Value * -1))
					{
						customerWaste += (decimal)customer.MachineWasteTolerance.Value;
					}
				}
			}

			return customerWaste;
		}

		/// <summary>
		/// Applies the same tolerance rules as _getCustomerWaste, taken from the supplier of the
		/// bom's production quality product. It is called after the customer amount has been added,
		/// so its percent applies to the larger quantity. For example, 1000 plus 20 from the
		/// customer, with a 1 percent supplier tolerance, adds ceil(10.2) = 11.
		/// </summary>
		private static decimal _getSupplierWaste(ErpDatabaseContainer dbContext, Bom bom, decimal quantity)
		{
			var supplierWaste = decimal.Zero;
			if (!bom.BomDetail.ProductionQualityProductId.IsNullOrZero())
			{
				// Uses the supplier of the first non-deleted supplier reference the query returns
				// for the product. With no reference, FirstOrDefault yields the default and no
				// supplier waste is added.
				var supplierId = dbContext.ProductSupplierReferences
					.Where(x => !x.IsDeleted && x.ProductId == bom.BomDetail.ProductionQualityProductId)
					.Select(x => x.SupplierId).FirstOrDefault();
				if (!MathExtensions.IsNullOrZero(supplierId))
				{
					// First throws if the referenced supplier row is missing. The supplier is
					// loaded without tracking.
					var supplier = dbContext.Suppliers.Where(x => x.Id == supplierId).AsNoTracking().First();

					if (supplier.InboundSheetsTolerancePercent != null)
					{
						var tolerance = Math.Ceiling((quantity / 100) * (decimal)supplier.InboundSheetsTolerancePercent.Value);
						supplierWaste += tolerance;
					}

					if (supplier.InboundSheetsTolerance != null)
					{
						if (supplier.InboundSheetsTolerance.Value < 0)
						{
							if (quantity > (supplier.InboundSheetsTolerance.Value * -1))
							{
								supplierWaste += (decimal)supplier.InboundSheetsTolerance.Value;
							}
						}
					}
				}
			}

			return supplierWaste;
		}
		/// <summary>
		/// Chooses the waste percent for a quantity from the machine's non-deleted lots. The lot
		/// with the smallest Quantity at or above the given quantity wins; if none qualifies, the
		/// machine's own WastePercent is used. With lots of 1000 at 5 and 5000 at 3, a quantity of
		/// 1000 gives 5, 1200 gives 3, and 6000 falls back to the machine. Every call opens its own
		/// context.
		/// </summary>
		public static decimal GetMachineWastePercent(int machineId, decimal quantity)
		{
			using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
			var machine = dbContext.Machines.Include("LotMachineWastes").Where(x => x.Id == machineId).AsNoTracking().First();
			// Ordering by Quantity before FirstOrDefault is what makes the smallest qualifying lot
			// win.
			var lowestLotOfQuantity = machine.LotMachineWastes.Where(x => !x.IsDeleted).OrderBy(x => x.Quantity).FirstOrDefault(x => x.Quantity >= quantity);
			return lowestLotOfQuantity?.WastePercent ?? machine.WastePercent;
		}

		/// <summary>
		/// Calculates the bestHeight of a Corrugator's Speed, starting from an AvailableHeight.
		/// The AvailableHeight can be null, in this case its value will be the one that produces the fewer units of waste.
		/// At the end of the process, quantity is converted using the strips of the chosen AvailableHeight.
		/// </summary>
		public static AvailableHeight CalculateCorrugatorQuantity(ref decimal quantity, Bom bom, AvailableHeight staticHeight = null)
		{
			// A private context is opened here, so the heights and the returned AvailableHeight
			// are not attached to any caller's context.
			using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
			int? minimumRest = null;
			int? minimumStrips = null;
			// Every non-deleted height is a candidate, taken in the order the database returns
			// them. When two heights tie on both rest and strips, the earlier one is kept.
			var heights = dbContext.AvailableHeights.Where(x => x.IsDeleted == false).ToList();
			AvailableHeight bestHeight = null;
			foreach (var availableHeight in heights)
			{
				// Strips is how many sheet widths fit in the height, and rest is what is left
				// over. A height of 2500 with SheetWidth 800 gives 3 strips and a rest of 100.
				var strips = Convert.ToInt32(Math.Floor((decimal)availableHeight.CombinationHeight / bom.BomDetail.SheetWidth));
				var rest = availableHeight.CombinationHeight - (bom.BomDetail.SheetWidth * strips);

				// A matching fixed height wins outright and ends the search, even if an earlier
				// height had a smaller rest. If no available height matches it, the normal
				// best-fit search below decides.
				if (staticHeight != null && availableHeight.CombinationHeight == staticHeight.CombinationHeight)
				{
					bestHeight = staticHeight;
					minimumStrips = strips;
					break;
				}
				// The first height seeds the comparison.
				if (!minimumRest.HasValue && !minimumStrips.HasValue)
				{
					minimumRest = rest;
					minimumStrips = strips;
					bestHeight = availableHeight;
				}
				else
				{
					// A smaller rest always wins, and on equal rest the height with more strips
					// wins. Between 2500 (3 strips, rest 100) and 2400 (3 strips, rest 0), 2400 is
					// chosen.
					if (rest < minimumRest)
					{
						minimumRest = rest;
						minimumStrips = strips;
						bestHeight = availableHeight;
						continue;
					}
					if (rest == minimumRest)
					{
						if (strips > minimumStrips)
						{
							minimumRest = rest;
							minimumStrips = strips;
							bestHeight = availableHeight;
						}
					}
				}
			}
			// The conversion is skipped when no height exists or the sheet is wider than every
			// height (zero strips). In that case quantity stays in sheets.
			if (minimumStrips.HasValue && minimumStrips.Value != 0)
			{
				// Sheets become length across the chosen height. 3000 sheets with SheetLength 1200
				// and 3 strips give 1.2 * 3000 / 3 = 1200.
				quantity = (decimal)bom.BomDetail.SheetLength / 1000 * quantity / minimumStrips.Value;
			}

			return bestHeight;
		}

		/// <summary>
		/// Converts a step's piece quantity into the unit its speed is measured in. The main
		/// corrugator uses the best-height conversion and reports the height through bestHeight.
		/// The other two corrugator groups use quantity times SheetLength/1000, with no strips and
		/// no height. Other machines convert by pallets or by linear length when their speed unit
		/// is one of those, and otherwise keep the piece count.
		/// </summary>
		public static decimal GetMachineProductionQuantityPerSpeedMeasureUnit(Bom bom, BomComponent bomComponent, Machine machine, decimal quantity, AvailableHeight staticHeigh, out AvailableHeight bestHeight)
		{
			var corrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
			var singleCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:SingleCorrugator");
			var bagsCorrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:BagsCorrugator");
			var ml = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachinesSpeedMeasureUnits:ml");
			var pallet = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachinesSpeedMeasureUnits:Pallet");

			var productionQuantity = quantity;
			bestHeight = null;
			if (machine.MachineGroupId == corrugatorId)
			{
				// Only the main corrugator group picks a height. staticHeigh, when given, forces
				// that height if it is among the available ones.
				bestHeight = CalculateCorrugatorQuantity(ref productionQuantity, bom, staticHeigh);
			}
			else if (machine.MachineGroupId == bagsCorrugatorId || machine.MachineGroupId == singleCorrugatorId)
			{
				// These two groups count length only: 545 sheets with SheetLength 1200 give 654.
				productionQuantity = quantity * (decimal)bom.BomDetail.SheetLength / 1000;
			}
			else
			{
				if (machine.SpeedMeasureUnitId == pallet)
				{
					// Pallets are rounded up, so 545 pieces at 100 per pallet give 6. With no
					// QuantityPerPallet the result is zero.
					productionQuantity = bomComponent.BomRouting.QuantityPerPallet.IsNullOrZero()
						? 0
						: Math.Ceiling((decimal)quantity / bomComponent.BomRouting.QuantityPerPallet.Value);
				}

				if (machine.SpeedMeasureUnitId == ml)
				{
					var bomRoutingInsertModeNormal = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.BomRoutingInsertModes:Normal");
					// Normal or unset insert mode measures by the sheet's width, and any other
					// mode by its length. 545 sheets that are 800 wide give 436 in the normal
					// mode.
					if (bomComponent.BomRouting.InsertModeId == bomRoutingInsertModeNormal || !bomComponent.BomRouting.InsertModeId.HasValue)
					{
						productionQuantity = quantity * (decimal)bom.BomDetail.SheetWidth / 1000;
					}
					else
					{
						productionQuantity = quantity * (decimal)bom.BomDetail.SheetLength / 1000;
					}
				}
			}

			return productionQuantity;
		}

		/// <summary>
		/// Applies one adjustment to a value according to its value type. Any minus sign in
		/// AdjustmentValue marks a decrease, and all minus signs are stripped; an empty value
		/// counts as zero. Add% changes the value by that percent, so 200 with -10 becomes 180.
		/// AddValue changes it by that amount, so 200 with -10 becomes 190. Value replaces it with
		/// the raw text parsed as a number. Parsing uses decimal.Parse with the current culture.
		/// </summary>
		private static decimal MachineAdjustmentsValueTypes(decimal speed, MachineAdjustment adjustment)
		{
			var negative = false;
			string value;
			if (!string.IsNullOrEmpty(adjustment.AdjustmentValue))
			{
				if (adjustment.AdjustmentValue.Contains("-"))
				{
					negative = true;
					value = adjustment.AdjustmentValue.Replace("-", "");
				}
				else
				{
					value = adjustment.AdjustmentValue;
				}
			}
			else
			{
				value = "0";
			}

			var addPercentId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsValueTypes:Add%");
			if (adjustment.AdjustmentValueTypeId == addPercentId)
			{
				// The percent is taken of the current value, so Add% 10 applied by a parent and
				// then by a child turns 200 into 220 and then 242.
				var addpercent = speed / 100 * decimal.Parse(value);
				if (negative)
				{
					speed -= addpercent;
				}
				else
				{
					speed += addpercent;
				}
			}
			var addValueId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsValueTypes:AddValue");
			if (adjustment.AdjustmentValueTypeId == addValueId)
			{

				if (negative)
				{
					speed -= decimal.Parse(value);
				}
				else
				{
					speed += decimal.Parse(value);
				}
			}
			// The Value type parses the original text with its minus sign, so -10 sets the value
			// to -10.
			var valueId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsValueTypes:Value");
			if (adjustment.AdjustmentValueTypeId == valueId)
			{
				speed = decimal.Parse(adjustment.AdjustmentValue);
			}
			return speed;
		}

		/// <summary>
		/// Caps a speed so that a run lasts at least the minimum time. Time is quantity/speed, and
		/// when it is below the minimum the speed becomes ceil(quantity/minimum). A quantity of
		/// 1000 at speed 500 takes 2, and with a minimum of 4 the speed becomes 250. A zero speed
		/// gives zero time, so any positive minimum then applies.
		/// </summary>
		public static decimal CalculateNewSpeed(decimal speed, decimal? minimumProductionTime, decimal quantity)
		{
			var productionTime = speed == decimal.Zero ? decimal.Zero : quantity / speed;
			if (minimumProductionTime.HasValue)
			{
				if (productionTime < minimumProductionTime)
				{
					return Math.Ceiling(quantity / minimumProductionTime.Value);
				}
			}

			return speed;
		}

		/// <summary>
		/// Applies a list of adjustments, already in Sequence order, to speed and
		/// minimumProductionTime. Each branch compares one bom, routing or quality property with
		/// AdjustmentRelationValue using =, &lt;= or &gt;=. The first adjustment that matches
		/// changes the values, replaces the minimum time when it carries one, recurses into its own
		/// children and then breaks the loop. At each level at most one adjustment therefore takes
		/// effect. With isProductionAdjustment false the same rules drive set-up time, and speed
		/// then holds a time.
		/// </summary>
		public static void CalculateSpeed(Bom bom, ref decimal speed, ref decimal? minimumProductionTime, List<MachineAdjustment> machineAdjustments, BomComponent bomComponent, ErpDatabaseContainer dbContext, decimal? quantity = null, int? qualityId = null, bool isProductionAdjustment = true)
		{
			// The quality is loaded once per call, from qualityId when given and otherwise from
			// the bom's production quality. First throws if it is missing. Its papers and flute
			// definition feed the paper, flute and grammage conditions.
			var first = dbContext.Qualities.Include("FluteDefinition").Where(x => x.Id == (qualityId ?? bom.BomDetail.ProductionQualityId)).First();
			foreach (var adjustment in machineAdjustments)
			{
				// Condition and relation ids are read from AppSettings at each comparison. For
				// this condition the relation value must parse as an int, or int.Parse throws.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:BoxWidth"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.BoxWidth == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						// The matched adjustment's minimum time replaces the current one only when
						// it is set. Otherwise the value from the machine or from an outer
						// adjustment stays.
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						// Children are fetched for the same machine and the same kind (production
						// or set-up), so a child of the other kind is never applied here.
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						// The recursion passes quantity, qualityId and the flag unchanged, so
						// children are tested against the same inputs as their parent. The
						// recursion depth follows the parent chain.
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						// Breaking here stops later siblings in this list from also applying, even
						// if they would match.
						break;
					}
					// Relations are checked in the order =, <=, >=. A relation id outside these
					// three never matches.
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.BoxWidth <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.BoxWidth >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				// Box length follows the same three-relation int comparison as box width.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:BoxLength"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.BoxLength == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.BoxLength <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.BoxLength >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				// Box height uses the same int comparison.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:BoxHeight"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.BoxHeight == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.BoxHeight <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.BoxHeight >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Quantity conditions are tested only when a quantity is supplied.
				// GetMachineStartUpTimeQuantity passes none, so they never match for set-up time.
				// The value compared is the quantity in the machine's speed unit, as passed by
				// BuildMachineSpeeds.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:Quantity") && quantity.HasValue)
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && quantity == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && quantity <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && quantity >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Paper type matches when any of the quality's papers has a code that contains the
				// relation value, after spaces are removed from both. It is a substring test, so a
				// value AB would match a code A B12.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:PaperType"))
				{
					if (first != null)
					{
						var ids = new List<int>();
						ids.Add(first.Innerliner1Id.GetValueOrDefault());
						ids.Add(first.Flute1Id.GetValueOrDefault());
						ids.Add(first.Innerliner2Id.GetValueOrDefault());
						ids.Add(first.Flute2Id.GetValueOrDefault());
						ids.Add(first.Innerliner3Id.GetValueOrDefault());
						ids.Add(first.Flute3Id.GetValueOrDefault());
						ids.Add(first.OuterlinerId.GetValueOrDefault());
						// Unset paper slots come through as 0 from GetValueOrDefault and are
						// dropped before the lookup.
						var ids2 = ids.Where(x => x != 0).ToList();
						var paperTypes = dbContext.PaperTypes.Where(x => ids2.Contains(x.Id)).ToList().Select(x => x.Code).ToList()
							.Select(x => x.Replace(" ", "")).ToList();

						if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=")
						    && paperTypes.Any(x => x.Contains(adjustment.AdjustmentRelationValue.Replace(" ", ""))))
						{
							speed = MachineAdjustmentsValueTypes(speed, adjustment);
							minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
							var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
							CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
							break;
						}
					}

				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:FluteNumber"))
				{
					// Flute number compares the length of the flute definition's Code with an int,
					// so a two-letter code matches 2. Qualities of type FALSO skip both flute
					// conditions.
					if (first.Type != QualityType.FALSO && adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && first.FluteDefinition.Code.Length == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:FluteType"))
				{
					// Flute type needs the code to equal the relation value exactly, spaces and
					// letter case included.
					if (first.Type != QualityType.FALSO && adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && first.FluteDefinition.Code == adjustment.AdjustmentRelationValue)
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Finishing is tested only when the bom has a finishing, and then its Code must
				// equal the relation value.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:Finishing") && !bom.BomDetail.FinishingId.IsNullOrZero())
				{
					var finishing = dbContext.Finishings.Where(x => x.Id == bom.BomDetail.FinishingId).First();
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && finishing.Code == adjustment.AdjustmentRelationValue)
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				// Applies the same exact-code test against the bom's FefcoBox, and is skipped when
				// none is set.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:FefcoBox") && !bom.BomDetail.FefcoBoxId.IsNullOrZero())
				{
					var fefcoBox = dbContext.FefcoBoxes.Where(x => x.Id == bom.BomDetail.FefcoBoxId).First();
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && fefcoBox.Code == adjustment.AdjustmentRelationValue)
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Processing compares the Code of the routing's machine processing, and is skipped
				// when the routing has none.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:Processing") && !bomComponent.BomRouting.MachineProcessingId.IsNullOrZero())
				{
					var processing = dbContext.MachineProcessings.Where(x => x.Id == bomComponent.BomRouting.MachineProcessingId).First();

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && processing.Code == adjustment.AdjustmentRelationValue)
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// The relation value is read with bool.Parse, so it must be true or false, in any
				// letter case.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:FefcoIsGlued") && !bom.BomDetail.FefcoBoxId.IsNullOrZero())
				{
					var fefcoBox = dbContext.FefcoBoxes.Where(x => x.Id == bom.BomDetail.FefcoBoxId).First();

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && fefcoBox.IsGlued == bool.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Counts colors among this routing's non-deleted processing materials whose
				// product material type is Color. The database is queried once per material, and a
				// product listed twice counts twice.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:ColorsNumber"))
				{
					var processing = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.BomRoutingMaterialTypes:Processing");
					var colorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color");
					var processingProductIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => x.TypeId == processing && !x.IsDeleted).Select(x => x.ProductId).ToList();

					var colorsNumber = 0;
					foreach (var productId in processingProductIds)
					{
						if (dbContext.Products.Any(x => x.Id == productId && x.ProductGroup.Material.ProductTypeId == colorId))
						{
							colorsNumber++;
						}
					}

					// When color materials were found and the preference setting is on, the bom's
					// InksNumber replaces the count if it is set. When none were found, InksNumber
					// is used if set, whatever the setting. For example, two color materials with
					// InksNumber 4 give 4 with the setting on and 2 with it off.
					if (AppSettings.GetValue<bool>("Estimates.PreferTheoreticalInksNumber") && colorsNumber > 0)
					{
						if (!bom.BomDetail.InksNumber.IsNullOrZero())
						{
							colorsNumber = bom.BomDetail.InksNumber.GetValueOrDefault();
						}
					}
					else if(colorsNumber == 0 && !bom.BomDetail.InksNumber.IsNullOrZero())
					{
						colorsNumber = bom.BomDetail.InksNumber.GetValueOrDefault();
					}

					// The int count is compared with the relation value parsed as a decimal, so 3
					// and 3.0 both match.
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && colorsNumber == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && colorsNumber <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && colorsNumber >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Special colors are counted like colors but from the SpecialColor type, and the
				// preference setting swaps in the bom's InksNumber. With no special-color
				// materials the count stays zero.
				if (adjustment.AdjustmentConditionId ==
				    AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:SpecialColorsNumber"))
				{
					var processing = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.BomRoutingMaterialTypes:Processing");
					var specialColorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:SpecialColor");
					var processingProductIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => x.TypeId == processing && !x.IsDeleted).Select(x => x.ProductId).ToList();

					var specialColorsNumber = 0;
					foreach (var productId in processingProductIds)
					{
						if (dbContext.Products.Any(x => x.Id == productId && x.ProductGroup.Material.ProductTypeId == specialColorId))
						{
							specialColorsNumber++;
						}
					}

					if (AppSettings.GetValue<bool>("Estimates.PreferTheoreticalInksNumber") && specialColorsNumber > 0)
					{
						if (!bom.BomDetail.InksNumber.IsNullOrZero())
						{
							specialColorsNumber = bom.BomDetail.InksNumber.GetValueOrDefault();
						}
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && specialColorsNumber == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && specialColorsNumber <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && specialColorsNumber >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Paints follow the color rules, using PaintsNumber and the
				// PreferTheoreticalPaintsNumber setting, including the fallback when no paint
				// materials exist.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:PaintsNumber"))
				{
					var processing = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.BomRoutingMaterialTypes:Processing");
					var paintId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Paint");
					var processingProductIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => x.TypeId == processing && !x.IsDeleted).Select(x => x.ProductId).ToList();

					var paintsNumber = 0;
					foreach (var productId in processingProductIds)
					{
						if (dbContext.Products.Any(x => x.Id == productId && x.ProductGroup.Material.ProductTypeId == paintId))
						{
							paintsNumber++;
						}
					}
					
					if (AppSettings.GetValue<bool>("Estimates.PreferTheoreticalPaintsNumber") && paintsNumber > 0)
					{
						if (!bom.BomDetail.PaintsNumber.IsNullOrZero())
						{
							paintsNumber = bom.BomDetail.PaintsNumber.GetValueOrDefault();
						}
					}
					else if(paintsNumber == 0 && !bom.BomDetail.PaintsNumber.IsNullOrZero())
					{
						paintsNumber = bom.BomDetail.PaintsNumber.GetValueOrDefault();
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && paintsNumber == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && paintsNumber <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && paintsNumber >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// The cutting, printing and glueing conditions compare a flag derived from the
				// routing's materials with the relation value read by bool.Parse.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:HasCutter"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && IsMachineCutting(bomComponent, dbContext) == bool.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:IsPrinting"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && IsMachinePrinting(bomComponent, dbContext) == bool.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:IsGlueing"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && IsMachineGlueing(bomComponent, dbContext) == bool.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// M2Sheet is compared as a decimal, so =, <= and >= work on fractional areas.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:M2Sheet"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.M2Sheet == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.M2Sheet <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.M2Sheet >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				// Grammage comes from the production quality product when the bom names one, with
				// a null Grammage read as zero. Otherwise GetGrammage sums it from the quality's
				// papers.
				if (adjustment.AdjustmentConditionId ==
				    AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:ProductionQualityGrammage"))
				{
					var productionQualityProduct = dbContext.Products.Where(x => x.Id == bom.BomDetail.ProductionQualityProductId).FirstOrDefault();
					var productionQualityGrammage = bom.BomDetail.ProductionQualityProductId.IsNullOrZero() 
						? GetGrammage(first) : productionQualityProduct.Grammage ?? decimal.Zero;

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") 
					    && productionQualityGrammage == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue
							? adjustment.MinimumProductionTime
							: minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x =>
								x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment &&
								x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence)
							.ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext,
							quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") 
					    && productionQualityGrammage <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue
							? adjustment.MinimumProductionTime
							: minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x =>
								x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment &&
								x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence)
							.ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext,
							quantity, qualityId, isProductionAdjustment);
						break;
					}

					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=")
					    && productionQualityGrammage >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue
							? adjustment.MinimumProductionTime
							: minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x =>
								x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment &&
								x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence)
							.ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext,
							quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				// M2Box reloads the bom of bom.ProductId through GetM2UnitFromBom once per
				// relation tested, which can mean up to three queries for one adjustment.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:M2Box"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && GetM2UnitFromBom(bom.ProductId, dbContext) == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && GetM2UnitFromBom(bom.ProductId, dbContext) <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && GetM2UnitFromBom(bom.ProductId, dbContext) >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (!x.IsDeleted)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}

				}

				#region Dimensioni

				// Dimension2 is compared with the sheet length and Dimension1 with the sheet
				// width, both as decimals.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:Dimension2"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.SheetLength == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.SheetLength <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.SheetLength >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:Dimension1"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.SheetWidth == decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.SheetWidth <= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.SheetWidth >= decimal.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				// Piece width and piece length are compared as ints.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:PieceWidth"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.PieceWidth == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.PieceWidth <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.PieceWidth >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:PieceLength"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bom.BomDetail.PieceLength == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bom.BomDetail.PieceLength <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bom.BomDetail.PieceLength >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				#endregion

				#region Dimensioni In Uscita

				// The main cutter output condition applies only when the adjustment's machine has
				// a cutting mode other than NotCutting. It uses the routing's raw NumberOut, not
				// the default of 1 used in the quantity walk, so a null NumberOut never matches.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:MainCutterOutput"))
				{
					// The cutting mode is read from the adjustment's own machine.
					var cuttingMode = dbContext.Machines.Where(x => x.Id == adjustment.MachineId).Select(x => x.CuttingModeId).First();
					var notCuttingId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineCuttingModes:NotCutting");

					if (cuttingMode != notCuttingId)
					{
						if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bomComponent.BomRouting.NumberOut == int.Parse(adjustment.AdjustmentRelationValue))
						{
							speed = MachineAdjustmentsValueTypes(speed, adjustment);
							minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
							var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
							CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
							break;
						}
						if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bomComponent.BomRouting.NumberOut <= int.Parse(adjustment.AdjustmentRelationValue))
						{
							speed = MachineAdjustmentsValueTypes(speed, adjustment);
							minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
							var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
							CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
							break;
						}
						if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bomComponent.BomRouting.NumberOut >= int.Parse(adjustment.AdjustmentRelationValue))
						{
							speed = MachineAdjustmentsValueTypes(speed, adjustment);
							minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
							var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
							CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
							break;
						}
					}
				}

				// Bundle and pallet counts are nullable. A null count fails every comparison and
				// never matches.
				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:QuantityPerBundle"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bomComponent.BomRouting.QuantityPerBundle == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bomComponent.BomRouting.QuantityPerBundle <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bomComponent.BomRouting.QuantityPerBundle >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				if (adjustment.AdjustmentConditionId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsConditions:QuantityPerPallet"))
				{
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:=") && bomComponent.BomRouting.QuantityPerPallet == int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:<=") && bomComponent.BomRouting.QuantityPerPallet <= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
					if (adjustment.AdjustmentRelationId == AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineAdjustmentsRelations:>=") && bomComponent.BomRouting.QuantityPerPallet >= int.Parse(adjustment.AdjustmentRelationValue))
					{
						speed = MachineAdjustmentsValueTypes(speed, adjustment);
						minimumProductionTime = adjustment.MinimumProductionTime.HasValue ? adjustment.MinimumProductionTime : minimumProductionTime;
						var childrenAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == adjustment.MachineId && x.IsProductionAdjustment == isProductionAdjustment && x.FatherMachineAdjustmentId == adjustment.Id && (x.IsDeleted == false)).OrderBy(x => x.Sequence).ToList();
						CalculateSpeed(bom, ref speed, ref minimumProductionTime, childrenAdjustments, bomComponent, dbContext, quantity, qualityId, isProductionAdjustment);
						break;
					}
				}

				#endregion
			}
		}

		/// <summary>
		/// Returns set-up data for each routed step, keyed by routing Sequence, with each entry
		/// holding MachineId and Time. Steps in the main corrugator group get zero time; the single
		/// and bags corrugator groups are not excluded. Two steps with the same Sequence make
		/// Dictionary.Add throw.
		/// </summary>
		public static Dictionary<int, Dictionary<string, object>> GetMachinesStartUpTimeQuantity(Bom bom, ErpDatabaseContainer dbContext)
		{
			var corrugatorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.MachineGroups:Corrugator");
			var quantities = new Dictionary<int, Dictionary<string, object>>();
			IterateReversedBomComponents(dbContext, bom, (bomComponent, machine) =>
			{
				var item = new Dictionary<string, object>();
				var time = decimal.Zero;
				if (machine.MachineGroupId != corrugatorId)
				{
					time = GetMachineStartUpTimeQuantity(bom, bomComponent, dbContext);
				}

				item.Add("MachineId", machine.Id);
				item.Add("Time", time);
				quantities.Add(bomComponent.BomRouting.Sequence, item);
			});
			return quantities;
		}
		
		/// <summary>
		/// Set-up time starts from the machine's SetUpTime and is adjusted by its root
		/// non-production adjustments through CalculateSpeed. No quantity is passed, so quantity
		/// conditions never match, and the resulting minimum time is discarded. The result is
		/// divided by 60, so a SetUpTime of 90 with no matching adjustment gives 1.5.
		/// </summary>
		public static decimal GetMachineStartUpTimeQuantity(Bom bom, BomComponent bomComponent, ErpDatabaseContainer dbContext, int? qualityId = null, int? trayAssemblySupplierId = null)
		{
			// First throws if the routing's machine is missing. SetUpTime is passed by ref into
			// CalculateSpeed, which can overwrite it.
			var time = dbContext.Machines.Where(x => x.Id == bomComponent.BomRouting.MachineId).Select(x => x.SetUpTime).First();
			decimal? minimumProductionTime = null;
			var machineAdjustments = dbContext.MachineAdjustments.Where(x => x.MachineId == bomComponent.BomRouting.MachineId && x.IsProductionAdjustment == false && x.FatherMachineAdjustmentId == null && !x.IsDeleted).OrderBy(x => x.Sequence).ToList();
			CalculateSpeed(bom, ref time, ref minimumProductionTime, machineAdjustments, bomComponent, dbContext, qualityId: qualityId, isProductionAdjustment: false);
			

			return (time / 60);
		}

		/// <summary>
		/// Returns true when any non-deleted material on the routing, of any routing material type,
		/// is a product whose material type is Cutter.
		/// </summary>
		public static bool IsMachineCutting(BomComponent bomComponent, ErpDatabaseContainer dbContext)
		{
			var cutterId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Cutter");
			var productIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => !x.IsDeleted)
				.Select(x => x.ProductId).ToList();
			return dbContext.Products.Any(x => productIds.Contains(x.Id) && x.ProductGroup.Material.ProductTypeId == cutterId);
		}

		/// <summary>
		/// Returns true when any non-deleted routing material is a cliche, color, special color or
		/// paint product.
		/// </summary>
		public static bool IsMachinePrinting(BomComponent bomComponent, ErpDatabaseContainer dbContext)
		{
			var clicheId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Cliche");
			var colorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Color");
			var specialColorId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:SpecialColor");
			var paintId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Paint");
			var printingMaterials = new List<int>() { clicheId, colorId, paintId, specialColorId };
			var productIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => !x.IsDeleted)
				.Select(x => x.ProductId).ToList();
			return dbContext.Products.Any(x => productIds.Contains(x.Id) && printingMaterials.Contains(x.ProductGroup.Material.ProductTypeId));
		}

		/// <summary>
		/// Returns true when any non-deleted routing material is a glue product.
		/// </summary>
		public static bool IsMachineGlueing(BomComponent bomComponent, ErpDatabaseContainer dbContext)
		{
			var glueId = AppSettings.GetValue<int>("Advanced.ComboBoxItemsIds.ProductGroupProductTypes:Glue");
			var productIds = bomComponent.BomRouting.BomRoutingMaterials.Where(x => !x.IsDeleted)
				.Select(x => x.ProductId).ToList();
			return dbContext.Products.Any(x => productIds.Contains(x.Id) && x.ProductGroup.Material.ProductTypeId == glueId);
		}

		/// <summary>
		/// Get M2 Unit from bom if this exists
		/// </summary>
		public static decimal GetM2UnitFromBom(int productId, ErpDatabaseContainer dbContext)
		{
			// Takes the first bom found for the product, loaded without tracking. A bom with Type
			// 1 gives M2Unit when PieceLength is set and M2Sheet otherwise. Any other Type gives
			// GrossM2Unit, and no bom gives zero.
			var bom = dbContext.Boms.Include("BomDetail").Include("BomComponents.BomRouting").Where(x => x.ProductId == productId).AsNoTracking().FirstOrDefault();
			if (bom != null)
			{
				if (bom.Type == 1)
				{
					if (!MathExtensions.IsNullOrZero(bom.BomDetail.PieceLength))
					{
						return bom.BomDetail.M2Unit;
					}
					return bom.BomDetail.M2Sheet;
				}
				return bom.BomDetail.GrossM2Unit;
			}
			return decimal.Zero;
		}

		/// <summary>
		/// Loads the first bom for a product with the listed navigation paths eager-loaded, or
		/// returns null when there is none. The query is tracked, so the entities are attached to
		/// the caller's context.
		/// </summary>
		public static Bom GetBom(int productId, ErpDatabaseContainer dbContext)
		{
			var includeTables = new List<string>
			{
				"OriginalVersion",
				"Customer",
				"BomScoreTypes.ScoreType",
				"BomDetail.ProductionQuality",
				"BomDetail.BomStatus",
				"BomDetail.RequestQuality",
				"BomDetail.Finishing",
				"BomDetail.Certification",
				"BomDetail.Declaration",
				"BomDetail.FefcoBox",
				"BomComponents",
				"BomComponents.Product",
				"BomComponents.BomRouting",
				"BomComponents.BomRouting.Machine",
				"BomComponents.BomRouting.PalletType",
				"BomComponents.BomRouting.BomRoutingMaterials",
				"BomComponents.BomRouting.BomRoutingMaterials.Product",
				"BomComponents.BomRouting.BomRoutingMaterials.Product.ProductGroup",
				"BomComponents.BomRouting.BomRoutingMaterials.Product.ProductGroup.Material",
				"Product",
				"Product.ProductCustomerReferences",
				"Product.ProductCustomerReferences.Customer"
			};

			// Include returns a new query, so each result is assigned back to keep the earlier
			// paths.
			var results = dbContext.Boms.Where(x => x.ProductId == productId);
			foreach (var includeTable in includeTables)
			{
				results = results.Include(includeTable);
			}

			return results.FirstOrDefault();
		}
		
		/// <summary>
		/// Uses the same eager-load list as GetBom but selects by bom id, returning null when no
		/// bom has that id.
		/// </summary>
		public static Bom GetBomById(int bomId, ErpDatabaseContainer dbContext)
		{
			var includeTables = new List<string>
			{
				"OriginalVersion",
				"Customer",
				"BomScoreTypes.ScoreType",
				"BomDetail.ProductionQuality",
				"BomDetail.BomStatus",
				"BomDetail.RequestQuality",
				"BomDetail.Finishing",
				"BomDetail.Certification",
				"BomDetail.Declaration",
				"BomDetail.FefcoBox",
				"BomComponents",
				"BomComponents.Product",
				"BomComponents.BomRouting",
				"BomComponents.BomRouting.Machine",
				"BomComponents.BomRouting.PalletType",
				"BomComponents.BomRouting.BomRoutingMaterials",
				"BomComponents.BomRouting.BomRoutingMaterials.Product",
				"BomComponents.BomRouting.BomRoutingMaterials.Product.ProductGroup",
				"BomComponents.BomRouting.BomRoutingMaterials.Product.ProductGroup.Material",
				"Product",
				"Product.ProductCustomerReferences",
				"Product.ProductCustomerReferences.Customer"
			};

			var results = dbContext.Boms.Where(x => x.Id == bomId);
			foreach (var includeTable in includeTables)
			{
				results = results.Include(includeTable);
			}

			return results.FirstOrDefault();
		}

		/// <summary>
		/// This method iterates Quality's flutes and calculate the Total Grammage, called MFG, for all the three flutes.
		/// </summary>
		public static decimal GetGrammage(Quality quality)
		{
			// Sums the grammage reported for each paper of the quality. If any paper reports zero,
			// as a flute with no flute definition does, the stored quality Grammage is returned
			// instead, or zero when that is null. Otherwise the sum is rounded with Math.Round's
			// default to-even rule. Liners of 150 and 120 plus a 100 flute with take-up 1.4 give
			// 410. A null quality visits no papers and returns 0.
			decimal totalGrammage;
			var useStoredGrammage = false;
			totalGrammage = default;
			CostsHelper.IterateQualityPapers(quality, 
				(paperType, fluteDefinition, grammage ,rct) =>
			{
				// Once set, the flag stays true, so a single zero-grammage paper decides the
				// result.
				useStoredGrammage = useStoredGrammage || MathExtensions.IsNullOrZero(grammage);
				totalGrammage += grammage;
			});
			return !useStoredGrammage ? Math.Round(totalGrammage) : quality.Grammage.GetValueOrDefault();
		}
		
		/// <summary>
		/// Gets all three flutes used in values
		/// </summary>
		public static FluteDefinition[] GetFlutes(Quality quality)
		{
			// Returns three flute slots, any of which may be null. Each of the first three
			// characters of the quality's flute string is looked up as its own flute definition,
			// preferring a non-deleted one. Several characters fill slots in order, so BC puts B
			// in slot 0 and C in slot 1. A single character goes to the slot named by its
			// Position, so C with Position 2 lands in slot 1.
			var result = new FluteDefinition[3];
			if (quality.FluteId != null)
			{
				using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
				// The result of FirstOrDefault is dereferenced at once, so the quality's FluteId
				// must name an existing definition.
				var chars = dbContext.FluteDefinitions.Where(x => x.Id == quality.FluteId).AsNoTracking().FirstOrDefault().Flute.ToCharArray();
				for (int i = 0; i < chars.Length && i < 3; i++)
				{
					var type = chars[i].ToString() ?? "";
					var flute = dbContext.FluteDefinitions.Where(x => x.Flute == type && !x.IsDeleted).AsNoTracking().FirstOrDefault();
					if (flute == null)
					{
						flute = dbContext.FluteDefinitions.Where(x => x.Flute == type).AsNoTracking().FirstOrDefault();
					}

					if (flute != null)
					{
						//Se array dispone di un solo valore (flute) si prende la posizione
						if (chars.Length == 1)
						{
							// Position is 1-based, hence the minus one.
							result[flute.Position - 1] = flute;
							continue;
						}
						result[i] = flute;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Calls paperCallback for each paper the quality sets, in a fixed order: outer liner,
		/// flute 1, inner liner 1, flute 2, inner liner 2, flute 3, inner liner 3. closingCallback
		/// then runs once. Liners pass their ActualGrammage and Sct with a null flute. Flutes pass
		/// both values multiplied by the TakeUpFactor of the matching GetFlutes slot, or zeros when
		/// that slot is empty. Nothing is called for a null quality.
		/// </summary>
		public static void IterateQualityPapers(Quality quality, Action<PaperType, FluteDefinition, decimal, decimal> paperCallback, Action closingCallback = null)
        {
			using var dbContext = new ErpDatabaseContainer(ConnectionStringsManager.SelectedConnectionString);
			if (quality != null)
			{
				// First throws when the quality's FluteId names no flute definition, even for a
				// quality that has only liners.
				var flute = dbContext.FluteDefinitions.Where(x => x.Id == quality.FluteId).AsNoTracking().First();

				if (quality.OuterlinerId != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.OuterlinerId).AsNoTracking().First();
					paperCallback.Invoke(paperType, null, paperType.ActualGrammage, paperType.Sct);
				}
				if (quality.Flute1Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Flute1Id).AsNoTracking().First();
					// GetFlutes opens another context and queries again for each flute that is
					// present.
					var fluteDefinition = GetFlutes(quality)[0];
					decimal grammage = default, rct = default;
					if (fluteDefinition != null)
					{
						// A flute paper with an ActualGrammage of 100 and a take-up factor of 1.4
						// reports 140.
						grammage = (decimal)paperType.ActualGrammage * fluteDefinition.TakeUpFactor;
						rct = paperType.Sct * fluteDefinition.TakeUpFactor;
					}
					paperCallback.Invoke(paperType, fluteDefinition, grammage, rct);
				}

				if (quality.Innerliner1Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Innerliner1Id).AsNoTracking().First();
					paperCallback.Invoke(paperType, null, paperType.ActualGrammage, paperType.Sct);
				}

				if (quality.Flute2Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Flute2Id).AsNoTracking().First();
					var fluteDefinition = GetFlutes(quality)[1];
					decimal grammage = default, rct = default;
					if (fluteDefinition != null)
					{
						grammage = (decimal)paperType.ActualGrammage * fluteDefinition.TakeUpFactor;
						rct = paperType.Sct * fluteDefinition.TakeUpFactor;
					}
					paperCallback.Invoke(paperType, fluteDefinition, grammage, rct);
				}

				if (quality.Innerliner2Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Innerliner2Id).AsNoTracking().First();
					paperCallback.Invoke(paperType, null, paperType.ActualGrammage, paperType.Sct);
				}

				if (quality.Flute3Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Flute3Id).AsNoTracking().First();
					var fluteDefinition = GetFlutes(quality)[2];
					decimal grammage = default, rct = default;
					if (fluteDefinition != null)
					{
						grammage = (decimal)paperType.ActualGrammage * fluteDefinition.TakeUpFactor;
						rct = paperType.Sct * fluteDefinition.TakeUpFactor;
					}
					paperCallback.Invoke(paperType, fluteDefinition, grammage, rct);
				}

				if (quality.Innerliner3Id != null)
				{
					var paperType = dbContext.PaperTypes.Where(x => x.Id == quality.Innerliner3Id).AsNoTracking().First();
					paperCallback.Invoke(paperType, null, paperType.ActualGrammage, paperType.Sct);
				}

				// Runs only after every set paper has been reported, so a caller can close its
				// totals here.
				closingCallback?.Invoke();
			}
		}
	}
}
