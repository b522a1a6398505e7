namespace CyroNor.DolarApi.Requests
{
    public class RoutesManager
    {
        /// <summary>
        /// Returns every dollar quote as one JSON array. Entries are picked by moneda and casa.
        /// </summary>
        public static string GetUSDConversionsRequest { get { return "https://dolarapi.com/v1/dolares"; } }
    }

}
