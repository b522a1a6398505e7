/*
 * Holds the ZENRORIX link settings and shared types: the row type returned by ink status queries,
 * the status enums, and flags that are read from app settings on every access.
 */
namespace CyroNor.ZENRORIX
{
    public class GetZENRORIX_InkStatusResult
    {
        public string DocumentNumber { get; set; }
        public string InkCode { get; set; }
        public int Status { get; set; }
        public string MachineCode { get; set; }
    }

    public static class CyroNorivityHelper
    {
        public enum SendToZENRORIXStatusEnum
        {
            ToImport = 0,
            Imported = 1,
            Error = 2
        }

        public enum GetZENRORIX_InkStatusEnum
        {
            ToDo = 0,
            Done = 1,
            Aborted = 2,
            ReadError = 3
        }

        public static bool IsConnected => ERP.Domain.Components.AppSettings.GetValue<bool>("CyroNor.ZENRORIX.IsConnected");

        public static string DBConnectionString => ERP.Domain.Components.AppSettings.GetValue<string>("CyroNor.ZENRORIX.DBConnectionString");

        /// <summary>
        /// True only for the OrderReturns or OrderExchange request names, and only while the link
        /// is switched on and a non-blank connection string is configured.
        /// </summary>
        public static bool CheckRequest(string requestName)
        {
            return (requestName == "OrderReturns" || requestName == "OrderExchange") && (IsConnected && !string.IsNullOrWhiteSpace(DBConnectionString));
        }
    }
}
