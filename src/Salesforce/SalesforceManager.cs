using CyroNor.Salesforce.Models;
using System;
using System.Linq;

namespace CyroNor.Salesforce
{
    /// <summary>
    /// Forwards customers, quotes and orders to the CRM only when the integration is switched on
    /// and the matching attachment path is set.
    /// </summary>
    public class SalesforceManager
    {
        public static bool IsConnected
        {
            get { return ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.Salesforce.IsConnected"); }
        }
        public static string AdditionalFieldName
        {
            get { return "SalesforceId"; }
        }

        public static void WriteCustomer(int customerId)
        {
            if (IsConnected && !string.IsNullOrEmpty(Interfaces.SalesforceCustomers.OutputAttachmentPath))
                Interfaces.SalesforceCustomers.WriteCustomer(customerId);
        }
        /// <summary>
        /// The Try variants swallow every exception, so callers never see a CRM failure and nothing
        /// is logged here.
        /// </summary>
        public static void TryWriteCustomer(int customerId)
        {
            try
            {
                WriteCustomer(customerId);
            }
            catch (Exception)
            {
            }
        }
        public static void TryWriteOrder(int orderId)
        {
            try
            {
                WriteOrder(orderId);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Orders are gated on the quote output path and written by the quote interface.
        /// </summary>
        public static void WriteOrder(int orderId)
        {
            if (IsConnected && !string.IsNullOrEmpty(Interfaces.SalesforceQuotes.OutputAttachmentPath))
                Interfaces.SalesforceQuotes.WriteOrder(orderId);
        }

        public static void TryWriteQuote(int quoteId)
        {
            try
            {
                WriteQuote(quoteId);
            }
            catch (Exception)
            {
            }
        }
        public static void WriteQuote(int quoteId)
        {
            if (IsConnected && !string.IsNullOrEmpty(Interfaces.SalesforceQuotes.OutputAttachmentPath))
                Interfaces.SalesforceQuotes.WriteQuote(quoteId);
        }

        public static void ReadCustomers()
        {
            if (IsConnected && !string.IsNullOrEmpty(Interfaces.SalesforceCustomers.InputAttachmentPath))
                Interfaces.SalesforceCustomers.ReadCustomers(customerId =>
                {
                    Interfaces.SalesforceCustomers.WriteCustomer(customerId);
                });
        }
        public static void TryReadCustomers()
        {
            try
            {
                ReadCustomers();
            }
            catch (Exception)
            {
            }
        }

        public static void ReadQuotes()
        {
            if (IsConnected && !string.IsNullOrEmpty(Interfaces.SalesforceQuotes.InputAttachmentPath))
                Interfaces.SalesforceQuotes.ReadQuotes(customerId =>
                {
                });
        }
        public static void TryReadQuotes()
        {
            try
            {
                ReadQuotes();
            }
            catch (Exception)
            {
            }
        }
        
        // REMARKS remember HERE the additionalfield must be thread verified if more thatn 1 on a single entity
        public static string GetSalesforceId(int id, string entityName)
        {
            // Returns the value of the additional field named SalesforceId for a record of the
            // given entity, or null when none exists; if more than one exists, which one is
            // returned is undefined.
            using (var dbContext = new ERP.Database.ErpDatabaseContainer(ERP.Domain.DatabaseContextManager.ConnectionStringsManager.SelectedConnectionString))
            {
                return dbContext.AdditionalFields.Where(x => x.AdditionalFieldDefinition.Table.EntityName == entityName && x.RecordId == id && x.AdditionalFieldDefinition.Name == AdditionalFieldName).Select(x => x.Value).FirstOrDefault();
            }

        }

        /// <summary>
        /// One line of the CSV files: a value with a comma, such as a name, an address or a
        /// description, is written in double quotes so that it stays one column.
        /// </summary>
        public static string ToCsvLine(System.Collections.Generic.IEnumerable<string> values)
        {
            return string.Join(",", values.Select(x => x != null && x.Contains(",") ? "\"" + x.Replace("\"", "\"\"") + "\"" : x));
        }

        /// <summary>
        /// The fields of a line of the CSV files, split on every comma outside double quotes, so a
        /// quoted field keeps its commas. The quotes stay in the fields.
        /// </summary>
        public static string[] SplitCsvLine(string csvLine)
        {
            return System.Text.RegularExpressions.Regex.Split(csvLine, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        }
    }
}
