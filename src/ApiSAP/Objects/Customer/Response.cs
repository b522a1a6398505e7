namespace CyroNor.ApiSAP.Objects.Customer
{
    /// <summary>
    /// One business partner of type C, as the BusinessPartners route returns it.
    /// </summary>
    public class Response
    {
        public string CardCode { get; set; }
    }
}
