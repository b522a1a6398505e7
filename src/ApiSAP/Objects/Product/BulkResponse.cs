/*
 * Same bulk reply shape for the Product namespace: metadata string plus Response array.
 */
namespace CyroNor.ApiSAP.Objects.Product
{
    public class BulkResponse
    {
        public string odatametadata { get; set; }
        public Response[] value { get; set; }
    }
}
