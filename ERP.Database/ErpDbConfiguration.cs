/*
 * Registers System.Data.SQLite as Entity Framework 6's provider and adds the TruncateTime and
 * CHARINDEX functions, for ErpDatabaseContainer and ViewsDbContext, which name it in their
 * DbConfigurationType attribute.
 */
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.SQLite;
using System.Data.SQLite.EF6;

namespace ERP.Database
{
    /// <summary>Registers the SQLite provider in code (there is no app.config provider section on this runtime).</summary>
    public class ErpDbConfiguration : DbConfiguration
    {
        public ErpDbConfiguration() {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            // The EF6 services are keyed to "System.Data.SQLite", the provider name of the plain
            // SQLiteConnection both contexts open.
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            // These functions register for the whole process, so every connection can run the SQL
            // that LINQ queries translate into.
            SQLiteFunction.RegisterFunction(typeof(TruncateTimeFunction));
            SQLiteFunction.RegisterFunction(typeof(CharIndexFunction));
        }
    }
}
