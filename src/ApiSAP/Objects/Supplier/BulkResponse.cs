/*
 * Wraps a Response array in one settable property, which stays null until assigned.
 */
namespace CyroNor.ApiSAP.Objects.Supplier
{
    public class BulkResponse
    {
        public Response[] value { get; set; }
    }
}
