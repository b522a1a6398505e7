/*
 * Groups the header values of a dispatch order body with its list of items; dates such as fecha
 * and fecha_descarga are plain strings, so their format is whatever the caller writes.
 */
using System.Collections.Generic;

namespace CyroNor.Ellarix.Objects.DispatchOrder
{
    public class PPayload
    {
        public string cTipo { get; set; }
        public int trto { get; set; }
        public string suc_orig { get; set; }
        public int id_persona { get; set; }
        public string ncta { get; set; }
        public string nsuc_entrega { get; set; }
        public string fecha { get; set; }
        public string pto_vta { get; set; }
        public string nro_doc { get; set; }
        public string deposito_origen { get; set; }
        public string deposito_destino { get; set; }
        public int forma_envio { get; set; }
        public int transporte { get; set; }
        public string flete_a_cargo { get; set; }
        public string referencia { get; set; }
        public string observaciones { get; set; }
        public string fecha_descarga { get; set; }
        public decimal valor_declarado { get; set; }
        /// <summary>
        /// Nullable, so an absent value stays distinct from zero, unlike the other integers.
        /// </summary>
        public int? cta_comitente { get; set; }
        public string cd_pago { get; set; }
        public string vendedor { get; set; }
        public string cd_bonificacion { get; set; }
        public string moneda_fac { get; set; }
        /// <summary>
        /// Left uninitialised, so it is null until a caller assigns a list.
        /// </summary>
        public List<Item> items { get; set; }
    }
}
