using System.Collections.Generic;

namespace CyroNor.DM7.Objects
{
    public class LoginResponse
    {
        public string token { get; set; }
    }

    /// <summary>
    /// A document of the archive; id is what other documents name as related.
    /// </summary>
    public class Document
    {
        public string id { get; set; }
    }

    /// <summary>
    /// Answer to a send or an update: the stored document.
    /// </summary>
    public class DocumentResponse
    {
        public Document data { get; set; }
    }

    /// <summary>
    /// Answer to a search: the matching documents.
    /// </summary>
    public class DocumentsResponse
    {
        public List<Document> data { get; set; }
    }
}
