/*
 * Request and response shapes nested in one static class, with no logic. A login request yields
 * access and request tokens or an error string. Logout sends the user name with the access token.
 * A signing request carries a Base64 PDF with mail details, and its result reports outcome, codes
 * and an optional Base64 PDF.
 */
namespace CyroNor.TALLARIA.Objects
{
    public static class TALLARIAObjects
    {
        public class LoginObj
        {
            public string username { get; set; }
            public string password { get; set; }
        }

        public class LoginResponseObj
        {
            /// <summary>
            /// All three strings can be set or left null; nothing in this class limits a response
            /// to tokens or to an error.
            /// </summary>
            public string accessToken { get; set; }  
            public string requestToken { get; set; } 
            public string error { get; set; }
        }

        public class LogoutObj
        {
            public string username { get; set; }
            public string accessToken { get; set; }
        }

        public class SignDocumentObj
        {
            /// <summary>
            /// The PDF travels as Base64 text rather than bytes.
            /// </summary>
            public string pdfBase64 { get; set; }
            public string rucEmpresa { get; set; }
            public string nombreArchivo { get; set; }
            public string tipoDocumento { get; set; }
            public string correoDestinatario { get; set; }
            public string asuntoCorreo { get; set; }
            public string mensajeHtml { get; set; }
            public string rucCliente { get; set; }
            /// <summary>
            /// The request's only non-string member; as a bool it is false unless set.
            /// </summary>
            public bool devolverPdfFirmado { get; set; }
        }

        public class SignDocumenResponsetObj
        {
            /// <summary>
            /// The bools exito and correoEnviado read false whenever they are not set.
            /// </summary>
            public bool exito { get; set; }
            public string mensaje { get; set; }
            public string codigo { get; set; }
            public bool correoEnviado { get; set; }        
            /// <summary>
            /// fechaFirma is a string, so no date parsing happens in this class.
            /// </summary>
            public string fechaFirma { get; set; }
            public string aliasCertificado { get; set; }   
            public string nombreArchivo { get; set; }
            public string pdfFirmadoBase64 { get; set; }
        }
    }
}
