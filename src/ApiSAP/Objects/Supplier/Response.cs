namespace CyroNor.ApiSAP.Objects.Supplier
{
    /// <summary>
    /// One business partner of type S, as the BusinessPartners route returns it.
    /// </summary>
    public class Response
    {
        public string CardCode { get; set; }
    }
}
