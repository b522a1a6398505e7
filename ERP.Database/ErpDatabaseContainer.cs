using System;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Data.SQLite;
using System.IO;

namespace ERP.Database
{
    /// <summary>The ERP's database: Entity Framework 6 over SQLite. A new database file gets the schema (Schema.sql) on first use.</summary>
    [DbConfigurationType(typeof(ErpDbConfiguration))]
    public partial class ErpDatabaseContainer : DbContext
    {
        private static readonly ConcurrentDictionary<string, bool> _prepared = new ConcurrentDictionary<string, bool>();

        public ErpDatabaseContainer(string connectionString)
            : base(Open(connectionString), true) {
        }

        private static SQLiteConnection Open(string connectionString) {
            try {
                EnsureSchema(connectionString);
                return new SQLiteConnection(connectionString);
            }
            catch (Exception e) when (e is DllNotFoundException || e.InnerException is DllNotFoundException) {
                throw new DatabaseUnavailableException(e);
            }
        }

        /// <summary>Applies Schema.sql and Views/Views.sql to a database that has no tables yet (a new file).</summary>
        public static void EnsureSchema(string connectionString) {
            if (_prepared.ContainsKey(connectionString)) return;
            using (var connection = new SQLiteConnection(connectionString)) {
                connection.Open();
                using (var count = connection.CreateCommand()) {
                    count.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
                    if (Convert.ToInt64(count.ExecuteScalar()) == 0) {
                        // The tables, then the views over them.
                        foreach (var script in new[] { "ERP.Database.Schema.sql", "ERP.Database.Views.sql" }) {
                            using (var stream = typeof(ErpDatabaseContainer).Assembly.GetManifestResourceStream(script))
                            using (var reader = new StreamReader(stream))
                            using (var apply = connection.CreateCommand()) {
                                apply.CommandText = reader.ReadToEnd();
                                apply.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
            // The schema comes from Schema.sql: Entity Framework neither creates nor checks the database.
            System.Data.Entity.Database.SetInitializer<ErpDatabaseContainer>(null);
            _prepared[connectionString] = true;
        }
    }
}
