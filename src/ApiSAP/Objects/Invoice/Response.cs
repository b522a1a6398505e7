namespace CyroNor.ApiSAP.Objects.Invoice
{
    /// <summary>
    /// The invoice the service created: its number and due date.
    /// </summary>
    public class Response : BaseObject
    {
        public int DocNum { get; set; }
        public string DocDueDate { get; set; }
    }
}
