namespace CyroNor.ApiSAP.Objects.Product
{
    /// <summary>
    /// Reply to an item request; only its error is read.
    /// </summary>
    public class Response : BaseObject
    {
    }
}
