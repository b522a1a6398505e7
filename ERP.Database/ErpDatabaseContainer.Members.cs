using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ERP.Database
{
    public partial class ErpDatabaseContainer
    {
        /// <summary>When true (the default), removing an entity that has IsDeleted flags it instead of deleting its row.</summary>
        public bool ShouldSoftDelete { get; set; } = true;

        public override int SaveChanges() {
            ApplySoftDelete();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken) {
            ApplySoftDelete();
            return base.SaveChangesAsync(cancellationToken);
        }

        /// <summary>The save the import connectors use: validated like any save, soft deletes included.</summary>
        public int SaveImportChanges() => SaveChanges();

        private void ApplySoftDelete() {
            if (!ShouldSoftDelete) return;
            foreach (DbEntityEntry entry in ChangeTracker.Entries().Where(x => x.State == EntityState.Deleted).ToList()) {
                var isDeleted = entry.Entity.GetType().GetProperty("IsDeleted");
                if (isDeleted == null || isDeleted.PropertyType != typeof(bool)) continue;
                entry.State = EntityState.Modified;
                isDeleted.SetValue(entry.Entity, true);
            }
        }

        /// <summary>
        /// Refreshes the quality of a production order row (its order's number, and its part number: 1-based, first two
        /// characters) from the board its corrugator reported last: the production quality of the same flute and
        /// papers, made when there is none, becomes the row's quality. A row without reports keeps its quality.
        /// </summary>
        public async Task UpdateQualityDataAsync(string orderNumber, string partNumber) {
            int rowNumber = int.Parse(partNumber.Length > 2 ? partNumber.Substring(0, 2) : partNumber) - 1;
            ProductionOrderRow row = await ProductionOrderRows.FirstOrDefaultAsync(x => x.Order.DocumentNumber == orderNumber && x.RowNumber == rowNumber && !x.IsDeleted);
            if (row == null) return;
            ProductionOrderRowRoutingCombinationStatus report = await ProductionOrderRowRoutingCombinationStatus
                .Where(x => x.ProductionOrderRowId == row.Id)
                .OrderByDescending(x => x.TimeStamp).ThenByDescending(x => x.Id)
                .FirstOrDefaultAsync();
            if (report == null) return;

            Quality quality = await Qualities.FirstOrDefaultAsync(x => !x.IsDeleted && x.IsProductionQuality
                && x.FluteId == report.FluteDefinitionId && x.OuterlinerId == report.OuterlinerId
                && x.Flute1Id == report.Flute1Id && x.Innerliner1Id == report.Innerliner1Id
                && x.Flute2Id == report.Flute2Id && x.Innerliner2Id == report.Innerliner2Id
                && x.Flute3Id == report.Flute3Id && x.Innerliner3Id == report.Innerliner3Id);
            if (quality == null) {
                quality = Qualities.Add(new Quality {
                    Code = report.BoardGrade,
                    Description = report.BoardGrade,
                    IsProductionQuality = true,
                    FluteId = report.FluteDefinitionId,
                    FluteDefinitionId = report.FluteDefinitionId,
                    OuterlinerId = report.OuterlinerId,
                    Flute1Id = report.Flute1Id,
                    Innerliner1Id = report.Innerliner1Id,
                    Flute2Id = report.Flute2Id,
                    Innerliner2Id = report.Innerliner2Id,
                    Flute3Id = report.Flute3Id,
                    Innerliner3Id = report.Innerliner3Id
                });
                await SaveChangesAsync();
            }

            row.QualityId = quality.Id;
            await SaveChangesAsync();
        }
    }
}
