using CyroNor.Esolver.Requests.ProductTransactions;

namespace CyroNor.Esolver
{
    /// <summary>
    /// Tells whether a named export is configured.
    /// </summary>
    public static class CyroNorivityHelper
    {
        /// <summary>
        /// Checks if the request is enabled in the configuration.
        /// </summary>
        /// <param name="requestName">The name of the request to check.</param>
        /// <returns>True if the request is enabled, otherwise false.</returns>
        public static bool CheckRequest(string requestName)
        {
            switch (requestName)
            {
                case "ProductTransactions":
                    // ProductTransactions counts as enabled only when an export folder is set; any
                    // other name returns false.
                    return !string.IsNullOrEmpty(Helper.Path);
                default:
                    return false;
            }
        }
    }
}
