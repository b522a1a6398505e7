/*
 * Holds one barcode record: two integer entry fields, the barcode string and free text.
 */
namespace CyroNor.ApiSAP.Objects.Product
{
    public class Itembarcodecollection
    {
        public int AbsEntry { get; set; }
        public int UoMEntry { get; set; }
        public string Barcode { get; set; }
        public string FreeText { get; set; }
    }
}
