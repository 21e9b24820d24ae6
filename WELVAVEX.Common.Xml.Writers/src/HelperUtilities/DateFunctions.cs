using System;
using System.Globalization;

namespace WELVAVEX.Common.Xml.Writers.HelperUtilities
{
    public static class DateFunctions
    {
        /// <summary>
        /// Converts a string containing a date to a DateTime.
        /// Method will try to parse it first as a GB culture date.
        /// If this fails and the date string is not empty, it will try a US culture date.
        /// If this fails it will return 1/1/1900.
        /// </summary>
        /// <param name="date">The date as a string.</param>
        /// <returns>Returns a DateTime.</returns>
        public static DateTime StringToDateTimeOrDefault(string date)
        {
            DateTime result;
            // en-GB is tried first, so ambiguous input like 03/04/2010 is read as 3 April, not 4
            // March.
            CultureInfo epplusCultureInfo = new CultureInfo("en-GB");
            // The 1900-01-01 fallback cannot be told apart from a real date of that day.
            if (String.IsNullOrEmpty(date)) { return new DateTime(1900, 01, 1); }
            // TryParse never throws; unparseable text falls through to the next culture.
            if (DateTime.TryParse(date, epplusCultureInfo, DateTimeStyles.None, out result)) { return result; }
            epplusCultureInfo = new CultureInfo("en-US");
            // Only strings that fail en-GB reach here, such as 12/31/2010, which en-GB rejects
            // because there is no month 31.
            if (!DateTime.TryParse(date, epplusCultureInfo, DateTimeStyles.None, out result)) { return new DateTime(1900, 01, 1); }
            return result;
        }

        /// <summary>
        /// Same parsing order as StringToDateTimeOrDefault, but returns null instead of 1900-01-01
        /// for empty or unparseable input.
        /// </summary>
        public static DateTime? StringToDateTimeOrNull(string date)
        {
            DateTime result;
            CultureInfo epplusCultureInfo = new CultureInfo("en-GB");
            if (String.IsNullOrEmpty(date)) { return null; }
            if (DateTime.TryParse(date, epplusCultureInfo, DateTimeStyles.None, out result)) { return result; }
            epplusCultureInfo = new CultureInfo("en-US");
            if (!DateTime.TryParse(date, epplusCultureInfo, DateTimeStyles.None, out result)) { return null; }
            return result;
        }

        /// <summary>
        /// Converts a DateTime to an XML-ready string.
        /// </summary>
        /// <param name="date">The DateTime to convert.</param>
        /// <returns>A string.</returns>
        public static string GetXMLDateTime(DateTime date)
        {
            return date.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a DateTime to a date string.
        /// ie. 2010-12-31
        /// </summary>
        /// <param name="date">Any DateTime.</param>
        /// <returns>A date string.</returns>
        public static string GetXMLDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a Nullable DateTime to an XML-ready string.
        /// </summary>
        /// <param name="date">The DateTime to convert.</param>
        /// <returns>A string.</returns>
        public static string GetXMLDateTime(DateTime? date)
        {
            // A null date gives an empty string, not an exception.
            return date?.ToString("o", CultureInfo.InvariantCulture) ?? String.Empty;
        }

        /// <summary>
        /// Converts a DateTime to a date string.
        /// ie. 2010-12-31
        /// </summary>
        /// <param name="date">Any DateTime.</param>
        /// <returns>A date string.</returns>
        public static string GetXMLDate(DateTime? date)
        {
            return date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? String.Empty;
        }
    }
}
