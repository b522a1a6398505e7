using System.Configuration;
using System.Linq;

namespace ERP.Domain
{
    /// <summary>The connection strings the program uses, read from its config file. Both forms the callers write
    /// (this type, and the namespace ERP.Domain.DatabaseContextManager) read the state kept in <see cref="ConnectionStrings"/>.</summary>
    public static class DatabaseContextManager
    {
        public static void InitConnectionsStrings() => ConnectionStrings.Init();

        public static class ConnectionStringsManager
        {
            public static string SelectedConnectionString {
                get => ConnectionStrings.Selected;
                set => ConnectionStrings.Selected = value;
            }

            public static string SelectedViewsConnectionString {
                get => ConnectionStrings.SelectedViews;
                set => ConnectionStrings.SelectedViews = value;
            }
        }
    }

    public static class ConnectionStrings
    {
        public static string Selected { get; set; }

        private static string _selectedViews;
        public static string SelectedViews {
            get => _selectedViews ?? Selected;
            set => _selectedViews = value;
        }

        /// <summary>Selects the config file's "Erp" connection string (and "ErpViews" for the views, else the same);
        /// without one, the selection made before stays.</summary>
        public static void Init() {
            var all = ConfigurationManager.ConnectionStrings.Cast<ConnectionStringSettings>().ToList();
            Selected = all.FirstOrDefault(x => x.Name == "Erp")?.ConnectionString ?? Selected;
            _selectedViews = all.FirstOrDefault(x => x.Name == "ErpViews")?.ConnectionString ?? _selectedViews;
        }
    }
}
