using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.SQLite;

namespace ERP.Database.Views
{
    /// <summary>The ERP's list views (database views over the tables they read, Views.sql).</summary>
    [DbConfigurationType(typeof(ErpDbConfiguration))]
    public class ViewsDbContext : DbContext
    {
        static ViewsDbContext() {
            // The views come with the schema: Entity Framework neither creates nor checks them.
            System.Data.Entity.Database.SetInitializer<ViewsDbContext>(null);
        }

        public ViewsDbContext(string connectionString) : base(Open(connectionString), true) {
        }

        private static SQLiteConnection Open(string connectionString) {
            ErpDatabaseContainer.EnsureSchema(connectionString);
            return new SQLiteConnection(connectionString);
        }

        public virtual DbSet<BomItem> BomsEditableList { get; set; }
        public virtual DbSet<InvoiceRowItem> InvoiceRowsEditableList { get; set; }
    }

    /// <summary>A BOM of the BOM list: its product, the quantity per bundle of its packing step and the box
    /// dimensions (length x width x height).</summary>
    [Table("BomsEditableList")]
    public class BomItem
    {
        public int Id { get; set; }
        public int ProductId { get; set; }
        public decimal? QuantityPerBundle { get; set; }
        public string BoxDimensions { get; set; }
    }

    /// <summary>An invoice row of the invoice rows list, with the customer's reference of the order it ships.</summary>
    [Table("InvoiceRowsEditableList")]
    public class InvoiceRowItem
    {
        public int Id { get; set; }
        public string OrderCustomerReference { get; set; }
    }
}
