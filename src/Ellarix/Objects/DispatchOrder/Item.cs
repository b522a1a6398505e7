/*
 * Describes one entry of PPayload.items: integer rg and ajuste, decimal cantidad, pbon_l and
 * precio_ut, and strings for codes, names, observaciones and moneda_precio.
 */
namespace CyroNor.Ellarix.Objects.DispatchOrder
{
    public class Item
    {
        public int rg { get; set; }
        public string cod_artic { get; set; }
        public string nom_art { get; set; }
        public string cod_um { get; set; }
        public string nom_um { get; set; }
        public decimal cantidad { get; set; }
        public string observaciones { get; set; }
        public decimal pbon_l { get; set; }
        public decimal precio_ut { get; set; }
        public string moneda_precio { get; set; }
        public int ajuste { get; set; }
    }
}
