/*
 * Carries the error object that the SAP API may return in a response payload.
 */
namespace CyroNor.ApiSAP.Objects
{
    public class BaseObject
    {
        public Error error { get; set; }
    }
}
