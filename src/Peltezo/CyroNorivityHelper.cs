/*
 * Maps a request name to its PeltezoManager enable flag. Customer and CustomerRisk share one flag,
 * and SpecialOrder reads IsSpecialDispatchOrderEnabled.
 */
namespace CyroNor.Peltezo
{
    public static class CyroNorivityHelper
    {
        public static bool CheckRequest(string requestName)
        {
            switch (requestName)
            {
                case "Customer": return PeltezoManager.IsCustomerEnabled;
                case "CustomerRisk": return PeltezoManager.IsCustomerEnabled;
                case "DispatchOrder": return PeltezoManager.IsDispatchOrderEnabled;
                case "SpecialOrder": return PeltezoManager.IsSpecialDispatchOrderEnabled;
                case "GenericEgress": return PeltezoManager.IsGenericEgressEnabled;
                case "ConsumeEgress": return PeltezoManager.IsConsumeEgressEnabled;
                case "GenericIngress": return PeltezoManager.IsGenericIngressEnabled;
                case "Product": return PeltezoManager.IsProductEnabled;
                case "ProductionOrder": return PeltezoManager.IsProductionOrderEnabled;
                case "PurchaseOrder": return PeltezoManager.IsPurchaseOrderEnabled;
                case "ScrapIngress": return PeltezoManager.IsScrapIngressEnabled;
                case "Supplier": return PeltezoManager.IsSupplierEnabled;
                case "WareHouseTransferOrder": return PeltezoManager.IsWareHouseTransferOrderEnabled;
                // Matching is exact and case-sensitive, so a null, another spelling or a name such
                // as "Stock" or "DispatchOrderReturn" yields false.
                default: return false;
            }
        }

    }
}
