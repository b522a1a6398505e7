/*
 * Reads on/off switches and notification recipients for SAP request types from application
 * settings. CheckRequest maps a request name to the switch that governs it. GetNotificationUsers
 * turns a semicolon-separated setting into a list of user ids. Each property calls
 * AppSettings.GetValue on every access, so no value is held between calls.
 */
using ERP.Domain.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroNor.SAP
{
    public class Api
    {
        public Api()
        {
        }
    }

    public static class CyroNorivityHelper
    {
        /// <summary>
        /// Each switch is read anew on every access, so a caller sees the current setting rather
        /// than a cached one.
        /// </summary>
        public static bool IsCustomerEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.Customer.IsEnabled");
        public static bool IsSupplierEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.Supplier.IsEnabled");
        public static bool IsOutboundProductTransactionEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.OutboundProductTransaction.IsEnabled");
        public static bool IsInvoiceEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.Invoice.IsEnabled");
        public static bool IsProductEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.Product.IsEnabled");
        public static bool IsPurchaseOrderEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.PurchaseOrder.IsEnabled");
        public static bool IsInboundProductTransactionEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.InboundProductTransaction.IsEnabled");
        public static string PurchaseOrderNotificationUsers => AppSettings.GetValue("CyroNor.SAP.PurchaseOrder.NotificationUsers");
        public static string InboundProductTransactionNotificationUsers => AppSettings.GetValue("CyroNor.SAP.InboundProductTransaction.NotificationUsers");

        /// <summary>
        /// Names are matched exactly and case-sensitively. CustomerRisks shares the customer
        /// switch, and an unknown or null name falls to the default and yields false.
        /// </summary>
        public static bool CheckRequest(string requestName)
        {
            switch (requestName)
            {
                case "ProductTransactions":
                    return CyroNorivityHelper.IsOutboundProductTransactionEnabled;
                case "Invoices":
                    return CyroNorivityHelper.IsInvoiceEnabled;
                case "Customers":
                case "CustomerRisks":
                    return CyroNorivityHelper.IsCustomerEnabled;
                case "Suppliers":
                    return CyroNorivityHelper.IsSupplierEnabled;
                case "Products":
                    return CyroNorivityHelper.IsProductEnabled;
                case "PurchaseOrders":
                    return CyroNorivityHelper.IsPurchaseOrderEnabled;
                case "InboundProductTransactions":
                    return CyroNorivityHelper.IsInboundProductTransactionEnabled;
                default:
                    return false;
            }
        }

        /// <summary>
        /// User id 1 is placed in every result. Ids are added only for PurchaseOrders and
        /// InboundProductTransactions, so any other name returns just that single id.
        /// </summary>
        public static List<int> GetNotificationUsers(string requestName)
        {
            List<int> users = new List<int>() { 1 };
            switch (requestName)
            {
                case "PurchaseOrders":
                    // Each ';'-separated part goes through int.Parse, so a non-numeric or empty
                    // part, such as one left by a trailing ';', throws FormatException to the
                    // caller. For example, "5;7;5" adds 5, 7 and 5.
                    if (!string.IsNullOrEmpty(CyroNorivityHelper.PurchaseOrderNotificationUsers))
                        users.AddRange(CyroNorivityHelper.PurchaseOrderNotificationUsers.Split(';').Select(x => int.Parse(x)));
                    break;
                case "InboundProductTransactions":
                    if (!string.IsNullOrEmpty(CyroNorivityHelper.InboundProductTransactionNotificationUsers))
                        users.AddRange(CyroNorivityHelper.InboundProductTransactionNotificationUsers.Split(';').Select(x => int.Parse(x)));
                    break;
            }
            // Distinct removes repeats, including a configured 1, so "5;1;5" yields the ids 1 and
            // 5 once each.
            return users.Distinct().ToList();
        }
    }
}
