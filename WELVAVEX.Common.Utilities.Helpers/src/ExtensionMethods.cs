using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class ExtensionMethods
    {
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source != null && source.IndexOf(value, comparisonType) >= 0;
        }

        public static bool Contains(this IEnumerable<string> source, string value, StringComparison comparisonType)
        {
            return source.Any(s => string.Equals(s, value, comparisonType));
        }

        /// <summary>
        /// The host part of a fully qualified name; an address is returned whole.
        /// </summary>
        public static string HostFromFqdn(this string value)
        {
            if (string.IsNullOrEmpty(value) || IPAddress.TryParse(value, out _)) return value;
            return value.Split('.')[0];
        }

        public static bool IsLocalHostString(this string value)
        {
            return new[] { "localhost", ".", "127.0.0.1", "::1" }.Contains(value, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Strips tabs and line breaks, so the value stays on one line or in one cell.
        /// </summary>
        public static string RemoveExtendedCharacters(this string value)
        {
            return value == null ? null : Regex.Replace(value, @"\t|\n|\r", "");
        }

        public static string WithMaxLength(this string value, int maxLength)
        {
            return value != null && value.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        public static string ToXmlDateTimeString(this DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A missing date gives an empty string.
        /// </summary>
        public static string ToXmlDateTimeString(this DateTime? value)
        {
            return value?.ToXmlDateTimeString() ?? string.Empty;
        }

        public static bool FileExists(this string path)
        {
            return File.Exists(path);
        }

        public static DateTime? ParseDateTime(this string value)
        {
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : (DateTime?)null;
        }

        /// <summary>
        /// The dotted domain name of a distinguished name: "OU=PCs,DC=corp,DC=local" gives
        /// "corp.local".
        /// </summary>
        public static string GetDomainFromDn(this string distinguishedName)
        {
            return string.Join(".", distinguishedName.Split(',')
                .Select(p => p.Trim())
                .Where(p => p.StartsWith("DC=", StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.Substring(3)));
        }
    }
}
