using ERP.Domain.Components;

namespace CyroNor.TALLARIA {

    /// <summary>
    /// Classe per rapido quick accesso alle chiavi di connessione a CyroNor.TALLARIA
    /// </summary>
    public static class CyroNorivityHelper {

        /// <summary>
        /// Indica se il sistema è effettivamente connesso a CyroNor.TALLARIA
        /// </summary>
        public static bool IsConnected {
            get {
                // Every property in this class reads the setting anew on each access, with no
                // caching.
                return AppSettings.GetValue<bool>("CyroNor.TALLARIA.IsConnected");
            }
        }

        /// <summary>
        /// Indirizzo dell'api URL di riferimento
        /// </summary>
        public static string BaseURL {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.BaseURL");
            }
        }

        /// <summary>
        /// Username credenziali
        /// </summary>
        public static string Username {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.Username");
            }
        }

        /// <summary>
        /// Password credenziali
        /// </summary>
        public static string Password {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.Password");
            }
        }

        public static string DocumentType {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.DocumentType");
            }
        }

        public static string MailSubject {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.MailSubject");
            }
        }

        
        public static string MailMessage {
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.MailMessage");
            }
        }

        /// <summary>
        /// Codice fiscale dell'azienda
        /// </summary>
        public static string CompanyFiscalCode { 
            get {
                return AppSettings.GetValue<string>("CyroNor.TALLARIA.CompanyFiscalCode");
            }
        }

        /// <summary>
        /// Verifica se il servizio è operativo
        /// </summary>
        public static bool IsActive {
            get {
                // The service counts as active only when IsConnected is true and all seven string
                // settings are non-blank, meaning not null, not empty and not only whitespace. The
                // && operator stops at the first failing check, so later settings are not read.
                return
                    IsConnected
                    && !string.IsNullOrWhiteSpace(BaseURL)
                    && !string.IsNullOrWhiteSpace(Username)
                    && !string.IsNullOrWhiteSpace(Password)
                    && !string.IsNullOrWhiteSpace(CompanyFiscalCode)
                    && !string.IsNullOrWhiteSpace(MailSubject)
                    && !string.IsNullOrWhiteSpace(MailMessage)
                    && !string.IsNullOrWhiteSpace(DocumentType);
            }
        }

        /// <summary>
        /// Verifica se la chiamata di invio viene effettuata sulla base di una configurazione. 
        /// Al momento solo SendQualityDocument doveva essere configurabile
        /// </summary>
        /// <param name="requestName"></param>
        /// <returns></returns>
        public static bool CheckRequest(string requestName) {
            // The comparison is ordinal and case-sensitive, so any other name, including null,
            // returns false whatever the configuration says.
            return requestName == "SendQualityDocument" && IsActive;
        }

    }

}
