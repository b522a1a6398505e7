/*
 * Holds a bulk reply: one metadata string and an array of Response items.
 */
namespace CyroNor.ApiSAP.Objects.DispatchOrder
{
    public class BulkResponse
    {
        public string odatametadata { get; set; }
        public Response[] value { get; set; }
    }
}
