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

        /// <summary>Refreshes the quality data of a production order row from its reports. TODO-REAL</summary>
        public Task UpdateQualityDataAsync(string orderNumber, string partNumber) => throw new NotImplementedException("TODO-REAL");

        /// <summary>Stock per production-order row and product at a date. TODO-REAL (Peltezo)</summary>
        public Task<List<GetProductionOrderRowStocksResult>> GetProductionOrderRowStocksAsync(int? userId, DateTime atDate, int? productId, int? productGroupId, int? productCategoryId,
            bool flag1, bool flag2, int? productionOrderRowId, bool flag3, int? arg10, int? arg11, int? depositId, bool flag4, int arg14, int? arg15, List<int> ids, bool flag5, bool flag6)
            => throw new NotImplementedException("TODO-REAL");
    }

    public class GetProductionOrderRowStocksResult
    {
        public int ProductId { get; set; }
        public int ProductionOrderRowId { get; set; }
        public string MeasureUnitCode { get; set; }
        public decimal StocksReportTotalDepositsStock { get; set; }
        public string OrderDocumentNumber { get; set; }
    }
}
