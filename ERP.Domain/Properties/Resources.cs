namespace ERP.Domain.Properties
{
    /// <summary>The ERP's localized texts that this program uses.</summary>
    public static class Resources
    {
        public static string Entities_Default_Properties_NotUsed_Label => "Not used";
    }
}
