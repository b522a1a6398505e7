using System;
using System.Data.Entity;

namespace ERP.Database.Views
{
    /// <summary>The ERP's list views (database views over the tables they read).</summary>
    [DbConfigurationType(typeof(ErpDbConfiguration))]
    public class ViewsDbContext : DbContext
    {
        public ViewsDbContext(string connectionString) : base(new System.Data.SQLite.SQLiteConnection(connectionString), true) {
        }

        public virtual DbSet<BomItem> BomsEditableList { get; set; }
        public virtual DbSet<InvoiceRowItem> InvoiceRowsEditableList { get; set; }
    }

    public class BomItem
    {
        public int Id { get; set; }
    }

    public class InvoiceRowItem
    {
        public int Id { get; set; }
    }
}
