/*
 * Holds a batch of Customer Response objects in one array.
 */
namespace CyroNor.ApiSAP.Objects.Customer
{
    public class BulkResponse
    {
        public Response[] value { get; set; }
    }
}
