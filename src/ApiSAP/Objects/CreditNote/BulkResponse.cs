/*
 * Wraps an array of credit-note Response items with a metadata string.
 */
namespace CyroNor.ApiSAP.Objects.CreditNote
{
    public class BulkResponse
    {
        public string odatametadata { get; set; }

        public Response[] value { get; set; }
    }
}
