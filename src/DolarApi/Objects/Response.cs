/*
 * Holds string, decimal and date values with no behavior. variacion is nullable, so a missing
 * value stays null instead of zero.
 */
using System;

namespace CyroNor.DolarApi.Objects
{
    public class Response
    {
        public string moneda { get; set; }
        public string casa { get; set; }
        public string nombre { get; set; }
        public decimal compra { get; set; }
        public decimal venta { get; set; }
        public DateTime fechaActualizacion { get; set; }
        public decimal? variacion { get; set; }
    }
}
