/*
 * Builds the Arxivar endpoint URLs from ServerAddress on every access, so a changed setting takes
 * effect on the next request. The two mask routes take profiles with and without an uploaded file.
 */
namespace CyroNor.Arxivar.Requests
{
    public class RoutesManager
    {
        public static string Domain => ArxivarManager.ServerAddress + "/arxivarnextwebapi/api/";

        public static string Login => Domain + "/Authentication";

        public static string BufferInsert => Domain + $"/buffer/insert";

        public static string SendDocument => Domain + "/masks/6309f778e3834b7ebcc2d06fa511b6c1/profile";

        public static string SendDocumentWithoutPdf => Domain + "/masks/ac733616cddc4be084024fa8e4e7365a/profile";
    }
}
