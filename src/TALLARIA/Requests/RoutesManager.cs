/*
 * Builds service endpoints by appending fixed paths to the configured base URL, which is re-read
 * on every access.
 */
namespace CyroNor.TALLARIA.Requests
{
    public class RoutesManager
    {


        public static string Domain => CyroNorivityHelper.BaseURL;

        public static string Login => $"{Domain}/login";
        public static string SignDocument => $"{Domain}/documentos/firmar";

        public static string Logout => $"{Domain}/logout";

    }
}
