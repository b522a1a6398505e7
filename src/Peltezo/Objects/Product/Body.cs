namespace CyroNor.Peltezo.Objects.Product
{
    /// <summary>
    /// Product payload; guid is the service's identifier, jalvovikId is the ERP's.
    /// </summary>
    public class Body
    {
        public string guid { get; set; }
        public string jalvovikId { get; set; }
        public string sku { get; set; }
        public string name { get; set; }
        public string productGroup { get; set; }
        public string businessUnit { get; set; }
        public string unitOfMeasureGuid { get; set; }
        public string tracking { get; set; }
        public string productTaxInternationalNandina { get; set; }
        public bool isMirrorProductNeeded { get; set; }
    }
}
