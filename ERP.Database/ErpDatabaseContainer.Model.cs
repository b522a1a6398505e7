using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace ERP.Database
{
    public partial class ErpDatabaseContainer
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder) {
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            modelBuilder.Properties<decimal>().Configure(x => x.HasPrecision(28, 10));
            // A BOM's detail shares the BOM's key.
            modelBuilder.Entity<BomDetail>().HasRequired(x => x.Bom).WithOptional(x => x.BomDetail);
            // A split pallet's children point back to it through FatherPalletId.
            modelBuilder.Entity<Pallet>().HasMany(x => x.ChildrenPallets).WithOptional().HasForeignKey(x => x.FatherPalletId);
        }
    }
}
