namespace CyroNor.Odoo.Requests
{
    public class RoutesManager
    {
        /// <summary>
        /// Every Api call reads this connection string for the staging database.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return "Server=sqlserver.example\\ERPSQL;Database=OrdersStaging;User Id=orders_user;Password=<password>;";
            }
        }
    }
}
