namespace ERP.Domain.Extensions
{
    /// <summary>HTTP helpers of the ERP; the connectors import it and call none of its members.</summary>
    public static class HttpExtensions
    {
    }
}
