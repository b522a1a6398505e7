namespace CyroNor.ApiSAP.Objects.CreditNote
{
    /// <summary>
    /// Reply to a credit note request; only its error is read.
    /// </summary>
    public class Response : BaseObject
    {
    }
}
