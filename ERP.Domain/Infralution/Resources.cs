/*
 * Fixed English texts exposed as static properties: each getter returns its literal, so every read
 * gives the same text whatever the culture.
 */
namespace Infralution.Localization.Wpf.Properties
{
    /// <summary>The ERP's localized texts that this program uses.</summary>
    public static class Resources
    {
        public static string Default_Messages_Missing_Label => "Missing";
        public static string Default_Notifications_ErrorSaving_Text => "Error while saving";
        public static string DynaOrdOrders_MongoNotFound_Text => "No MongoDB database is configured";
        public static string DynaOrdOrders_DocumentNotFound_Text => "Document not found";
        /// <summary>
        /// The XPORT texts report failures of the scale interface: disabled, no address, no trip,
        /// and a reply that is unhandled or unreadable.
        /// </summary>
        public static string XPORT_DisabledInterface_Text => "The scale interface is disabled";
        public static string XPORT_MissingScaleAddress_Text => "The scale's address is missing";
        public static string XPORT_CannotFindTrip_Text => "Cannot find the trip";
        public static string XPORT_UnhandledResponseFromScale_Text => "Unhandled response from the scale";
        public static string XPORT_CannotParseResponse_Text => "Cannot read the scale's response";
    }
}
