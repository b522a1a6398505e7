using System;
using System.Globalization;

namespace ERP.Domain.Components
{
    public static class DateExtensions
    {
        /// <summary>The ISO 8601 week number of the date.</summary>
        public static int GetWeek(this DateTime date) => ISOWeek.GetWeekOfYear(date);
    }
}
