using System;
using System.IO;

namespace ERP.Domain.Components.Exporter
{
    /// <summary>Where the client's utility files (templates, maps, connector configurations) lie: the ClientUtilities folder beside the program.</summary>
    public static class DynaAssetsManager
    {
        public static string GetClientUtilitiesPath() => Path.Combine(AppContext.BaseDirectory, "ClientUtilities");
    }

    /// <summary>The same assets manager under the name the SAP connector uses.</summary>
    public static class SolmelioAssetsManager
    {
        public static string GetClientUtilitiesPath() => DynaAssetsManager.GetClientUtilitiesPath();
    }
}
