/*
 * Holds fixed switches for the integration. CheckRequest accepts exactly three case-sensitive
 * request names and rejects every other string, including null. GetNotificationUsers ignores its
 * argument and always returns a one-element list holding user id 1. IsDispatchOrderEnabled reads
 * its flag from application settings on every access.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using ERP.Domain.Components;

namespace CyroNor.ApiSAP
{
    public static class CyroNorivityHelper
    {
        public static bool IsDispatchOrderEnabled => AppSettings.GetValue<bool>("CyroNor.SAP.DispatchOrder.IsEnabled");

        public static bool CheckRequest(string requestName)
        {
            switch (requestName)
            {
                case "DispatchOrder":
                    {
                        return true;
                    }
                case "Invoice":
                    {
                        return true;
                    }
                case "CustomerRisk":
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        public static List<int> GetNotificationUsers(string requestName)
        {
            return new List<int>() { 1 }.Distinct().ToList();
        }
    }
}
