/*
 * Exposes the CydaVan integration settings and entry points as static members. Each setting is
 * read from AppSettings under a "CyroNor.CydaVan" key every time it is accessed, so nothing is
 * held in this class. InboundImport reads the mail settings and MailSearchQuery. The two methods
 * at the end pass their arguments straight to the inbound import and the purchase-order sender.
 */
using ERP.Database;
using ERP.Domain.Components;
using MailKit;
using MailKit.Search;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CyroNor.Cydavan
{
    public class CydavanManager
    {
        /// <summary>
        /// Builds a new query on every read: delivered after today minus 7 days, subject containing
        /// "XML", and sender containing "cydavan", all combined with And. For example, a read on
        /// the 10th matches mail delivered after the 3rd.
        /// </summary>
        public static SearchQuery MailSearchQuery
        {
            get
            {
                //..Last 7 days...
                SearchQuery searchQuery = SearchQuery.DeliveredAfter(DateTime.Today.AddDays(-7));

                searchQuery = searchQuery.And(SearchQuery.SubjectContains("XML"));
                searchQuery = searchQuery.And(SearchQuery.FromContains("cydavan"));
                
                return searchQuery;
            }
        }
        public static bool IsConnected
        {
            get
            {
                return AppSettings.GetValue<bool>("CyroNor.CydaVan.IsConnected");
            }
        }

        public static string CompanyName
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.BaseCompanyName");
            }
        }

        public static string CompanyCode
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.BaseCompanyCode");
            }
        }

        /// <summary>
        /// InboundImport logs in to the POP server with Sender and Password, and it returns null
        /// without connecting if either one is empty.
        /// </summary>
        public static string Sender
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.Sender");
            }
        }

        public static string SMTP
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.SMTP");
            }
        }

        public static int Port
        {
            get
            {
                return AppSettings.GetValue<int>("CyroNor.CydaVan.MailSettings.Port");
            }
        }

        public static string User
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.User");
            }
        }

        public static string Password
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.Password");
            }
        }

        public static bool IsSSLEnabled
        {
            get
            {
                return AppSettings.GetValue<bool>("CyroNor.CydaVan.MailSettings.IsSSLEnabled");
            }
        }

        /// <summary>
        /// POP and PopPort give the inbound mail host. The SMTP and Port settings above are not
        /// read anywhere in this document.
        /// </summary>
        public static string POP
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.POP");
            }
        }

        public static int PopPort
        {
            get
            {
                return AppSettings.GetValue<int>("CyroNor.CydaVan.MailSettings.PopPort");
            }
        }

        public static string Body
        {
            get
            {
                return AppSettings.GetValue("CyroNor.CydaVan.MailSettings.Body");
            }
        }

        /// <summary>
        /// Awaits and returns the import result unchanged. The result can be null when the mail
        /// credentials are not set.
        /// </summary>
        public static async Task<List<ProductTransaction>> ImportInbounds(int transactionTypeId, Action<string> errorAction)
        {
            return await CydaVan.Input.InboundImport.ImportInbounds(transactionTypeId, errorAction);
        }

        /// <summary>
        /// Forwards both arguments as given, so a null recipients list goes through as null.
        /// </summary>
        public static Tuple<bool, List<string>> SendEmail(int purchaseOrderId, List<string> recipients = null)
        {
            return CydaVan.Output.SendPurchaseOrder.SendEmail(purchaseOrderId, recipients);
        }
    }
}
