/*
 * Builds every route by appending a fixed path to the configured domain, which is read anew on
 * each access.
 */
using CyroNor.Ellarix;

namespace CyroNor.Ellarix.Requests
{
    public class RoutesManager
    {
        public static string Domain => EllarixManager.Domain;
        public static string Login => Domain + "/authentication/";
        public static string DispatchOrder => Domain + "/alta_remito/";
        public static string Product => Domain + "/upsert_articulo/";

        
    }
}
