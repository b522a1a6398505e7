/*
 * Lets the ERP's notification calls run in a console program: only the area, type, title and text
 * reach the error output, and the other parameters are accepted but not used. The constant classes
 * and enums supply the codes that callers pass in.
 */
using System;
using System.Collections.Generic;

namespace ERP.Domain.Components.Notification
{
    /// <summary>The ERP's user notifications. This program has no user interface: a notification is written to the error output.</summary>
    public static class NotificationManager
    {
        public static void SendNotification(int area, int type, string title, string text, bool isPopup = false, List<int> userIds = null, bool sendMail = false, bool toAdministrators = false) {
            Console.Error.WriteLine($"Notification {area}/{type}: {title}: {text}");
        }
    }

    public static class NotificationArea
    {
        public const int Management = 1;
    }

    public static class NotificationType
    {
        public const int Error = 1;
    }

    public static class NotificationSource
    {
        public const int CyroNor = 1;
    }

    public static class NotificationMessageLevel
    {
        public const int Info = 1;
    }

    public enum NotificationTypesEnum
    {
        Internal = 1
    }

    public enum NotificationSubjectsEnum
    {
        Dispatch = 1
    }
}
