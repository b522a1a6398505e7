/*
 * Shapes the JSON sent to and received from the product upsert route, and the property names are
 * the wire field names. The product helper fills only p_payload, so p_user_id goes out as 0, p_suc
 * as 1 and p_mail_server_id as 10, and perfiles stays null.
 */
using System.Collections.Generic;

namespace CyroNor.Ellarix.Objects.Product
{
    public class Perfil {
        public int cod_perfil {get; set;}
        public int cod_valor {get; set;}
    }

    public class PPayload //payload
    {
        public string cod_artic { get; set; } 
        public string descripcion { get; set; } 
        public bool activo { get; set; } 
        public string tipo_art { get; set; } 
        public string rubro { get; set; } 
        public string subrubro { get; set; } 
        public string grupo { get; set; } 
        public string um_stock { get; set; } 
        public string um_fact { get; set; } 
        public string um_prod { get; set; } 
        public string detalla_lotes { get; set; }
        public bool controla_existencia { get; set; } 
        public string grp_impuesto { get; set; } 
        public string grp_imputa { get; set; } 
        public string concepto_imp { get; set; } 
        public string observaciones { get; set; } 
        public List<Perfil> perfiles { get; set; }
    }

    public class Body
    {   
        public PPayload p_payload { get; set; }
        public int p_user_id { get; set; }
        public int p_suc { get; set; } = 1;
        public int p_mail_server_id { get; set; } = 10;
    }

    public class Response
    {
        /// <summary>
        /// The product helper treats result "error" as a failure and reports message. Api reads
        /// cod_artic as the article code that dispatch rows use.
        /// </summary>
        public string result { get; set; }
        public string message { get; set; }
        public string articulo { get; set; }
        public string cod_artic { get; set; }
    }
}
