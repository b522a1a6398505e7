namespace CyroNor.PMOne.Requests
{
    /// <summary>
    /// Supplies the connection strings for the two import databases; both name Plant_Import, on
    /// different servers.
    /// </summary>
    public class RoutesManager
    {
        /// <summary>
        /// Devuelve el connectionString para acceder a la BBDD.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                // The backslash is escaped so the server part reads as host\instance. The setting
                // CyroNor.PMOne.Server, when set, names another server.
                return $"Server={ERP.Domain.Components.AppSettings.GetValue("CyroNor.PMOne.Server") ?? "10.31.0.251\\PLANTSQL"};Database=Plant_Import;User Id=<db-user>;Password=<db-password>;";
            }
        }

        /// <summary>
        /// Devuelve el connectionString a la BBDD de APIS.
        /// </summary>
        public static string APIS_ConnectionString
        {
            get
            {
                // The setting CyroNor.PMOne.APIS_Server, when set, names another server.
                return $"Server={ERP.Domain.Components.AppSettings.GetValue("CyroNor.PMOne.APIS_Server") ?? "10.31.10.25"};Database=Plant_Import;User Id=<db-user>;Password=<db-password>;";
            }
        }
    }
}
