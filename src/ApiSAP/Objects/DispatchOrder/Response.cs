namespace CyroNor.ApiSAP.Objects.DispatchOrder
{
    /// <summary>
    /// The document the service created: its number and its dates as the service writes them.
    /// </summary>
    public class Response : BaseObject
    {
        public int DocNum { get; set; }
        public string DocDate { get; set; }
        public string DocDueDate { get; set; }
    }
}
