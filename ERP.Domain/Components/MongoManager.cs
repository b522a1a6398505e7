using System.Configuration;

namespace ERP.Domain.Components
{
    public static class MongoManager
    {
        /// <summary>True when the program's config file holds a "Mongo" connection string.</summary>
        public static bool IsThereAnyMongo() => !string.IsNullOrWhiteSpace(ConfigurationManager.ConnectionStrings["Mongo"]?.ConnectionString);
    }
}
