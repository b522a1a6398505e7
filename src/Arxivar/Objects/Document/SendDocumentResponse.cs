/*
 * Deserialized body of a successful profile request; ArxivarManager only checks whether it is
 * null.
 */
namespace CyroNor.Arxivar.Objects.Document
{
    public class SendDocumentResponse
    {
        public int docNumber { get; set; }
        public string internalProtocolNumber { get; set; }
        public string year { get; set; }
        public string protocolNumber { get; set; }
        public bool showMessage { get; set; }
    }
}
