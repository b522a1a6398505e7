namespace CyroNor.DM7.Requests
{
    /// <summary>
    /// Endpoint URLs built from the configured address of the archive.
    /// </summary>
    public class RoutesManager
    {
        public static string Domain => DM7Manager.Domain;

        public static string Login => Domain + "/login";

        public static string Documents => Domain + "/documents";

        public static string Document(string documentId) => Documents + "/" + documentId;
    }
}
