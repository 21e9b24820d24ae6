using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class FileHelpers
    {
        /// <summary>
        /// The MD5 hash of a file's bytes as lower-case hex text.
        /// </summary>
        public static string CalculateFileMd5(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Writes a header of the row type's public properties, then one line a row; values that
        /// hold a comma, a quote or a line break are quoted.
        /// </summary>
        public static void ExportAsCSV<T>(string filePath, IEnumerable<T> data)
        {
            var rows = data.ToList();
            var type = typeof(T) == typeof(object) && rows.Any() ? rows[0].GetType() : typeof(T);
            var properties = type.GetProperties();
            using (var writer = new StreamWriter(filePath, false))
            {
                writer.WriteLine(string.Join(",", properties.Select(p => Quote(p.Name))));
                foreach (var row in rows)
                {
                    writer.WriteLine(string.Join(",", properties.Select(p => Quote(Convert.ToString(p.GetValue(row))))));
                }
            }
        }

        private static string Quote(string value)
        {
            if (value == null) return string.Empty;
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
