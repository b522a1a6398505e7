/*
 * Reads the service domain and the login credentials from application settings on each property
 * access; nothing is cached here.
 */
using System.Data.Common;
using ERP.Domain.Components;

namespace CyroNor.Ellarix
{
    public class EllarixManager
    {
        public static string Domain => AppSettings.GetValue("CyroNor.Ellarix.Domain");
        public static string Username => AppSettings.GetValue("CyroNor.Ellarix.Username");
        public static string Password => AppSettings.GetValue("CyroNor.Ellarix.Password");
    }
}
