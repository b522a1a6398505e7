namespace ERP.Domain.Components
{
    /// <summary>The ids of the ComboBoxItems the code names, kept as settings "Advanced.ComboBoxItemsIds.{group}:{item}".</summary>
    public static class ComboBoxItemIds
    {
        public static int Get(string group, string item) => AppSettings.GetValue<int>($"Advanced.ComboBoxItemsIds.{group}:{item}");
    }
}
