/*
 * Exposes the named ComboBoxItem ids as properties, each reading its setting from the database
 * again on every access.
 */
using ERP.Domain.Components;

namespace ERP.Domain
{
    /// <summary>The ComboBoxItem ids the code names (settings "Advanced.ComboBoxItemsIds.{group}:{item}").</summary>
    public static class ComboBoxItems
    {
        public static class ProductGroupProductTypes
        {
            public static int FinishedGood => ComboBoxItemIds.Get(nameof(ProductGroupProductTypes), nameof(FinishedGood));
            public static int Color => ComboBoxItemIds.Get(nameof(ProductGroupProductTypes), nameof(Color));
        }
    }
}
