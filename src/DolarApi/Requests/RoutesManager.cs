/*
 * Reads the quotes URL from app settings and falls back to a built-in default when the key has no
 * value.
 */
using ERP.Domain.Components;

namespace CyroNor.DolarApi.Requests
{
    public class RoutesManager
    {
        public static string GetUSDConversionsRequest { get { return AppSettings.GetValue("CyroNor.DolarApi.URL") ?? "https://dolarapi.com/v1/dolares"; } }
    }

}
