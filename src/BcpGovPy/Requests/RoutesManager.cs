/*
 * Reads the quote URL from app settings and uses a built-in default when the key has no value.
 */
using ERP.Domain.Components;

namespace CyroNor.BcpGovPy.Requests
{
    public class RoutesManager
    {
        public static string GetPyConversionsRequest { get { return AppSettings.GetValue("CyroNor.BcpGovPy.URL") ?? "https://www.bcp.gov.py/webapps/web/cotizacion/diaria"; } }
    }

}
