namespace CyroNor.ApiSAP.Objects.Product
{
    /// <summary>
    /// Item sent to the service; flags are the service's "tYES"/"tNO" texts.
    /// </summary>
    public class Body
    {
        public string ItemCode { get; set; }
        public int Series { get; set; }
        public string ItemName { get; set; }
        public int ItemsGroupCode { get; set; }
        public string PurchaseItem { get; set; }
        public string SalesItem { get; set; }
        public string InventoryItem { get; set; }
        public string Valid { get; set; }
    }
}
