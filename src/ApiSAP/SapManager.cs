/*
 * Exposes the SAP connection settings and the per-entity enable flags as static properties. Each
 * getter reads AppSettings again on every access, so a changed setting takes effect on the next
 * read without a restart. Authenticate uses CompanyDb, Username and Password as fallbacks when it
 * receives empty arguments. The boolean flags are parsed through the typed GetValue overload.
 */
using ERP.Domain.Components;
using ERP.Domain.DatabaseContextManager;
using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Net.Http;
using System.Net.Http.Headers;
using static ERP.Domain.Extensions.HttpExtensions;

namespace CyroNor.ApiSAP
{
    public class SapManager
    {
        public static string Domain => AppSettings.GetValue("CyroNor.ApiSAP.Domain");
        public static string CompanyDb => AppSettings.GetValue("CyroNor.ApiSAP.CompanyDb");
        public static string Username => AppSettings.GetValue("CyroNor.ApiSAP.Username");
        public static string Password => AppSettings.GetValue("CyroNor.ApiSAP.Password");
        public static bool IsCustomerEnabled => AppSettings.GetValue<bool>("CyroNor.ApiSAP.Customer.IsEnabled");
        public static bool IsSupplierEnabled => AppSettings.GetValue<bool>("CyroNor.ApiSAP.Supplier.IsEnabled");
        public static bool IsProductEnabled => AppSettings.GetValue<bool>("CyroNor.ApiSAP.Product.IsEnabled");
        public static bool IsCrediNoteEnabled => AppSettings.GetValue<bool>("CyroNor.ApiSAP.CrediNote.IsEnabled");
        /// <summary>
        /// Uses a different key from CyroNorivityHelper.IsDispatchOrderEnabled.
        /// </summary>
        public static bool IsDispatchOrderEnabled => AppSettings.GetValue<bool>("CyroNor.ApiSAP.DipatchOrder.IsEnabled");
    }
}
