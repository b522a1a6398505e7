/*
 * Static entry point for this supplier link. It exposes the integration settings as properties
 * read from AppSettings and forwards the two operations. Outgoing orders go through
 * SendPurchaseOrder, and incoming supplier replies go through InboundImport, which uses
 * MailSearchQuery together with the POP settings.
 */
using CyroNor.Renmevia.Input;
using CyroNor.Renmevia.Output;
using ERP.Database;
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using MailKit.Search;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using ERP.Domain.Utilities.MathExtensions;

namespace CyroNor.Renmevia
{
    /// <summary>
    /// Holds no state of its own. Each property reads its "CyroNor.Renmevia." key from AppSettings
    /// on every access, so changed settings take effect on the next call.
    /// </summary>
    public class RenmeviaManager
    {
        #region Props
        /// <summary>
        /// Matches supplier replies delivered in the last seven days whose subject contains "XML"
        /// and whose sender contains "renmevia"; all three conditions must hold.
        /// </summary>
        public static SearchQuery MailSearchQuery
        {
            get
            {
                return SearchQuery.DeliveredAfter(DateTime.Today.AddDays(-7))
                                  .And(SearchQuery.SubjectContains("XML")
                                  .And(SearchQuery.FromContains("renmevia")));
            }
        }

        /// <summary>
        /// A typed flag read through GetValue&lt;bool&gt;; how missing or malformed values are
        /// handled depends on AppSettings.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                return AppSettings.GetValue<bool>("CyroNor.Renmevia.IsConnected");
            }
        }

        /// <summary>
        /// CompanyName and CompanyCode go into the header of every outgoing order XML as the
        /// customer name and code.
        /// </summary>
        public static string CompanyName
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.BaseCompanyName");
            }
        }

        public static string CompanyCode
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.BaseCompanyCode");
            }
        }

        /// <summary>
        /// Sender, SMTP, Port, User, Password and IsSSLEnabled are passed together to MailSender
        /// each time an order is sent.
        /// </summary>
        public static string Sender
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.Sender");
            }
        }

        public static string SMTP
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.SMTP");
            }
        }

        public static int Port
        {
            get
            {
                return AppSettings.GetValue<int>("CyroNor.Renmevia.MailSettings.Port");
            }
        }

        public static string User
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.User");
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.Password");
            }
        }

        public static bool IsSSLEnabled
        {
            get
            {
                return AppSettings.GetValue<bool>("CyroNor.Renmevia.MailSettings.IsSSLEnabled");
            }
        }

        /// <summary>
        /// The POP host and PopPort are the incoming-mail counterparts of the SMTP settings.
        /// </summary>
        public static string POP
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.POP");
            }
        }

        public static int PopPort
        {
            get
            {
                return AppSettings.GetValue<int>("CyroNor.Renmevia.MailSettings.PopPort");
            }
        }

        /// <summary>
        /// Body is used unchanged as the text of every outgoing order email.
        /// </summary>
        public static string Body
        {
            get
            {
                return AppSettings.GetValue("CyroNor.Renmevia.MailSettings.Body");
            }
        }


        #endregion

        #region Methods
        /// <summary>
        /// Forwards to InboundImport. The transaction type id and the error callback are passed
        /// through as given.
        /// </summary>
        public static async Task<List<ProductTransaction>> ImportInbounds(int transactionTypeId, Action<string> errorAction)
        {
            return await InboundImport.ImportInbounds(transactionTypeId, errorAction);
        }

        /// <summary>
        /// Forwards to SendPurchaseOrder. The tuple holds whether the mail was sent and the
        /// validation messages collected while building the XML.
        /// </summary>
        public static Tuple<bool, List<string>> SendEmail(int purchaseOrderId, List<string> recipients = null)
        {
            return SendPurchaseOrder.SendEmail(purchaseOrderId, recipients);
        }
        #endregion
    }
}
