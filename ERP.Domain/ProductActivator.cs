namespace ERP.Domain
{
    /// <summary>The active licence's data. No licence is installed here and none is made: every key reads as the type's default.</summary>
    public static class ProductActivator
    {
        public static T GetActiveLicenseData<T>(string key) => default(T);
    }
}
