/*
 * Supplies the connection string Api uses for every staging query, pointing at the OrdersStaging
 * database with a fixed login.
 */
namespace CyroNor.Odoo.Requests
{
    public class RoutesManager
    {
        public static string ConnectionString
        {
            get
            {
                // The setting CyroNor.Odoo.Server, when set, names another server.
                return $"Server={ERP.Domain.Components.AppSettings.GetValue("CyroNor.Odoo.Server") ?? "sqlserver.example\\ERPSQL"};Database=OrdersStaging;User Id=orders_user;Password=<password>;";
            }
        }
    }
}
