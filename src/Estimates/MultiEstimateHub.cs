using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using CyroNor.Peltezo.Requests;
using ERP.Database;

namespace ERP.Domain.Estimates
{
    /// <summary>The estimate of a multi-BOM: the cost of each component for a lot.</summary>
    /// <remarks>
    /// Each lot stores one Estimate per component (its Bom, the component's quantity for the lot, the date) with one
    /// EstimateDetail per row of the estimate structure (EstimateStructureDetails in Id order). A row is priced by its
    /// cost code: CARTA is the paper of the BOM's production quality, codes with PROD are machine run hours and codes
    /// with AVV machine setup hours, each priced with the FIX, VAR or AMM part of the machines' final hourly costs of the
    /// month before the estimate. Any other row (dividers, other costs) is stored with price 0. The quantities, waste,
    /// paper weights and machine times are those of the integration layer's cost rules (CostsHelper), the same ones its
    /// standard-cost job reprices the estimate with.
    /// </remarks>
    public class MultiEstimateHub
    {
        private readonly MultiBom _multiBom;
        private ErpDatabaseContainer _dbContext;
        private List<(MultiBomComponent Component, Bom Bom)> _components;
        private List<EstimateStructureDetail> _structure;

        public MultiEstimateHub(MultiBom multiBom) {
            _multiBom = multiBom;
        }

        /// <summary>Loads each non-deleted component's Bom, with everything the cost rules read, and the estimate
        /// structure.</summary>
        public async Task Initialize() {
            _dbContext = new ErpDatabaseContainer(DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString);
            _components = new List<(MultiBomComponent Component, Bom Bom)>();
            foreach (var component in _multiBom.MultiBomComponents.Where(x => !x.IsDeleted).OrderBy(x => x.Id)) {
                var bom = CostsHelper.GetBomById(component.BomId.GetValueOrDefault(), _dbContext)
                    ?? throw new InvalidOperationException($"Multi-BOM {_multiBom.Id}: component {component.Id} has no Bom {component.BomId}");
                _components.Add((component, bom));
            }
            _structure = await _dbContext.EstimateStructureDetails.Include("Cost").OrderBy(x => x.Id).ToListAsync();
        }

        /// <summary>Works out the estimate of a lot of the multi-BOM and stores it: for each component, quantity × its
        /// ratio (rounded up).</summary>
        public async Task AddLotAsync(int quantity) {
            var date = DateTime.Now;
            var costsMonth = date.AddMonths(-1);
            foreach (var (component, bom) in _components) {
                var estimate = new Estimate { BomId = bom.Id, Date = date, Quantity = Math.Ceiling(quantity * component.Ratio) };
                _dbContext.Estimates.Add(estimate);

                var paperValue = _getPaperValue(bom, estimate.Quantity);
                var machineHours = _getMachineHours(bom, estimate.Quantity);
                var machineIds = machineHours.Select(x => (int?)x.MachineId).ToList();
                var finalCosts = await _dbContext.HourlyMachineFinalCosts
                    .Where(x => machineIds.Contains(x.MachineId) && x.Year == costsMonth.Year && x.Month == costsMonth.Month)
                    .ToListAsync();

                foreach (var structureDetail in _structure) {
                    _dbContext.EstimateDetails.Add(new EstimateDetail {
                        Estimate = estimate,
                        EstimateStructureDetailId = structureDetail.Id,
                        Price = _getPrice(structureDetail.Cost?.Code, paperValue, machineHours, finalCosts)
                    });
                }
            }
            await _dbContext.SaveChangesAsync();
        }

        private static decimal _getPrice(string code, decimal paperValue, List<(int MachineId, decimal SetupHours, decimal RunHours)> machineHours, List<HourlyMachineFinalCost> finalCosts) {
            if (code == null) return 0;
            if (code == "CARTA") return paperValue;
            bool isRun = code.Contains("PROD");
            if (!isRun && !code.Contains("AVV")) return 0;

            Func<HourlyMachineFinalCost, decimal> hourlyCost;
            if (code.Contains("FIX")) hourlyCost = x => x.FixCost;
            else if (code.Contains("VAR")) hourlyCost = x => x.VariableCost;
            else if (code.Contains("AMM")) hourlyCost = x => x.AmortizationCost;
            else return 0;

            decimal price = 0;
            foreach (var machine in machineHours) {
                var finalCost = finalCosts.FirstOrDefault(x => x.MachineId == machine.MachineId);
                if (finalCost == null) continue;
                price += (isRun ? machine.RunHours : machine.SetupHours) * hourlyCost(finalCost);
            }
            return price;
        }

        /// <summary>The sheets the first step needs for the quantity (waste included) in kg of each paper of the
        /// production quality, at the standard price of the paper's products.</summary>
        private decimal _getPaperValue(Bom bom, decimal quantity) {
            var sheets = CostsHelper.IterateBomComponentsAndGetQuantities(_dbContext, bom, quantity, null, null);
            decimal value = 0;
            Action<PaperType, FluteDefinition, decimal, decimal> addPaper = (paperType, fluteDefinition, grammage, rct) => {
                var kgs = bom.BomDetail.M2Sheet * grammage * sheets / 1000;
                var pricePerKg = _dbContext.PaperTypeProductRanges
                    .Where(x => x.PaperTypeId == paperType.Id && !x.IsDeleted && !x.Product.IsDeleted && x.Product.StandardPriceD != null)
                    .Select(x => x.Product.StandardPriceD)
                    .Average() ?? 0;
                value += kgs * pricePerKg;
            };
            CostsHelper.IterateQualityPapers(bom.BomDetail.ProductionQuality, addPaper, null);
            return value;
        }

        /// <summary>Setup and run hours of each machine of the BOM for the quantity.</summary>
        private List<(int MachineId, decimal SetupHours, decimal RunHours)> _getMachineHours(Bom bom, decimal quantity) {
            var hours = new List<(int MachineId, decimal SetupHours, decimal RunHours)>();
            foreach (var machineSpeed in CostsHelper.BuildMachineSpeeds(bom, quantity, _dbContext))
                hours.Add((machineSpeed.Machine.Id, machineSpeed.StartupTime ?? 0, machineSpeed.Time / 60));
            return hours;
        }
    }
}
