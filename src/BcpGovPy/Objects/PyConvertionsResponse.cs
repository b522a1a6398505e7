/*
 * One entry of the deserialized quote list, with property names matching the JSON keys. The
 * manager reads abreviatura and compraCotizacion, parsing the latter from a string.
 */
namespace CyroNor.BcpGovPy.Objects
{
    public class PyConvertionsResponse
    {
        public int id { get; set; }
        public string moneda { get; set; }
        public string abreviatura { get; set; }
        public string compraProveedor { get; set; }
        public string compraCotizacion { get; set; }
        public Fecha fecha { get; set; }
        public string proveedor { get; set; }
        public Corte corte { get; set; }
    }
}
