/*
 * Exposes the Melmetec settings and forwards the outbound and invoice sends to
 * MelmetecDDTs.SendAll and MelmetecInvoices.SendAll.
 */
using CyroNor.Melmetec.Interfaces;
using ERP.Domain.Components;

namespace CyroNor.Melmetec
{
    public class MelmetecManager
    {
        #region Settings
        public static bool IsConnected => AppSettings.GetValue<bool>("CyroNor.Melmetec.IsConnected");
        public static string CustomerCode => AppSettings.GetValue("CyroNor.Melmetec.CustomerCode");
        public static string OurCode => AppSettings.GetValue("CyroNor.Melmetec.OurCode");

        #endregion

        /// <summary>
        /// Outbounds are sent through MelmetecDDTs.SendAll.
        /// </summary>
        public static void SendOutbounds()
        {
            MelmetecDDTs.SendAll();
        }

        public static void SendInvoices()
        {
            MelmetecInvoices.SendAll();
        }
    }
   
}
