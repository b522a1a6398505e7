/*
 * Builds the Peltezo REST endpoint URLs by appending fixed API paths to the configured domain.
 * Every property is expression-bodied, so it reads PeltezoManager.Domain again on each access.
 */
namespace CyroNor.Peltezo.Requests
{
    public class RoutesManager
    {

        /// <summary>
        /// Because this is re-read on every access, a change to PeltezoManager.Domain affects all
        /// URLs built afterwards.
        /// </summary>
        public static string Domain => PeltezoManager.Domain;

        public static string Login => Domain + "/api/authentication/";

        public static string Customer => Domain + "/api/customer/";

        /// <summary>
        /// The "{guid}" part is literal text, not string interpolation; callers must replace it
        /// with a customer guid before sending.
        /// </summary>
        public static string CustomerStockRisk => Domain + "/api/customer/{guid}/risk";

        public static string CustomerStatus => Domain + "/api/customer/{guid}/credit-line/status/";

        public static string Supplier => Domain + "/api/provider/";

        public static string Product => Domain + "/api/product/";

        public static string PurchaseOrder => Domain + "/api/purchase-order/";

        public static string DispatchOrder => Domain + "/api/dispatch-order/";

        public static string ProductionOrder => Domain + "/api/production-order/";

        public static string WarehouseTransferOrder => Domain + "/api/warehouse-transfer-order/";

        public static string GenericIngress => Domain + "/api/generic-ingress/";

        public static string GenericEgress => Domain + "/api/generic-egress/";

        public static string ConsumeEgress => Domain + "/api/consume-egress/";

        public static string SpecialOrder => Domain + "/api/special-order/";

        public static string Stock => Domain + "/api/stock/";

        /// <summary>
        /// Unlike the other routes, this one has no trailing slash.
        /// </summary>
        public static string DispatchOrderReturn => Domain + "/api/dispatch-order/return";

        public static string Scrap => Domain + "/api/scrap-ingress/";
    }
}
