/*
 * Property holder for an item's Intrastat data: commodity code, supplementary unit, paired import
 * and export region, transaction and procedure fields, country of origin and service details.
 */
namespace CyroNor.ApiSAP.Objects.Product
{
    public class Itemintrastatextension
    {
        public string ItemCode { get; set; }
        public string CommodityCode { get; set; }
        public string SupplementaryUnit { get; set; }
        /// <summary>
        /// The only decimal field; every other field in this class is a string.
        /// </summary>
        public decimal FactorOfSupplementaryUnit { get; set; }
        public string ImportRegionState { get; set; }
        public string ExportRegionState { get; set; }
        public string ImportNatureOfTransaction { get; set; }
        public string ExportNatureOfTransaction { get; set; }
        public string ImportStatisticalProcedure { get; set; }
        public string ExportStatisticalProcedure { get; set; }
        public string CountryOfOrigin { get; set; }
        public string ServiceCode { get; set; }
        public string Type { get; set; }
        public string ServiceSupplyMethod { get; set; }
        public string ServicePaymentMethod { get; set; }
        public string ImportRegionCountry { get; set; }
        public string ExportRegionCountry { get; set; }
        /// <summary>
        /// Flag-like fields such as this and IntrastatRelevant are strings, so no boolean check
        /// happens here.
        /// </summary>
        public string UseWeightInCalculation { get; set; }
        public string IntrastatRelevant { get; set; }
        public string StatisticalCode { get; set; }
    }
}
