/*
 * Builds each endpoint URL from SapManager.Domain on every access, so a change to the domain takes
 * effect at once. Customer and Supplier share the BusinessPartners route, and their helpers tell
 * the two apart with a CardType filter.
 */
namespace CyroNor.ApiSAP.Requests;

public class RoutesManager
{
    public static string Domain => SapManager.Domain;
    public static string Login => $"{Domain}/Login";
    public static string Customer => $"{Domain}/BusinessPartners";
    public static string Risk => $"{Domain}/SQLQueries('Z004')/List";
    public static string BulkRisk => $"{Domain}/SQLQueries('Z007')/List";
    public static string Supplier => $"{Domain}/BusinessPartners";
    public static string Product => $"{Domain}/Items";
    public static string DispatchOrder => $"{Domain}/Invoices";
    public static string CreditNote => $"{Domain}/CreditNotes";
    public static string StandardSalesCostPerUnit => $"{Domain}/JournalEntries";
    public static string InventoryGen => $"{Domain}/InventoryGenEntries";
}
