using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Common.Utilities.Helpers;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
	public static class ReportExtensionMethods
	{
		/// <summary>
		/// Determines whether the Siemens client has/had license borrowing.
		/// </summary>
		/// <param name="computer">The computer.</param>
		/// <returns></returns>        
		public static bool HasSiemensClientLicenseBorrowing(this Computer computer)
		{
			// Only entries with a non-empty value count. "License Borrow" must match exactly in
			// case, while the "borrow-" prefix ignores case.
			if (computer.RegistryKeys.Any(x => (x.Name.Equals("License Borrow") || x.Name.StartsWith("borrow-", StringComparison.InvariantCultureIgnoreCase)) && !string.IsNullOrEmpty(x.Value)))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Determines whether the Siemens server has/had license borrowing.
		/// </summary>
		/// <param name="computer">The computer.</param>
		/// <returns></returns>        
		public static bool HasSiemensServerLicenseBorrowing(this Computer computer)
		{
			// Any decoded FlexLMUTIL content under the "Get LMUTIL" file counts, without looking
			// at what that content says.
			return computer.Files
				.Where(w => w.Description.Equals("Get LMUTIL"))
				.SelectMany(s => s.DecodedContents.Where(w => w.DecodedContentType.Equals("FlexLMUTIL")))
				.FirstOrDefault() != null;
		}

		/// <summary>
		/// Counts the Siemens server license borrowed.
		/// </summary>
		/// <param name="computer">The computer.</param>
		/// <returns></returns>
		public static int CountSiemensServerLicenseBorrowed(this Computer computer)
		{
			var decodedContent = computer.Files
				.Where(w => w.Description.Equals("Get LMUTIL"))
				.SelectMany(s => s.DecodedContents.Where(w => w.DecodedContentType.Equals("FlexLMUTIL")))
				.ToList();
			// Each decoded FlexLMUTIL entry counts as one borrowed licence, so a list of zero
			// items returns 0.
			return decodedContent.Any() ? decodedContent.Count() : 0;
		}

		public static int CountSiemensServerLicenseBorrowed(this IEnumerable<Computer> computers)
		{
			// A null sequence counts as 0 rather than throwing.
			if (computers == null)
			{
				return 0;
			}

			var count = 0;

			foreach (var computer in computers)
			{
				count += computer.CountSiemensServerLicenseBorrowed();
			}

			return count;
		}

		/// <summary>
		/// Maps the three known licence types to report metrics, ignoring case; any other value is
		/// passed through unchanged and null or empty gives null.
		/// </summary>
		public static string GetMetricFromAutodeskLicenseType(this string licenseType)
		{
			if (string.IsNullOrEmpty(licenseType))
			{
				return null;
			}

			if (licenseType.Equals("STANDALONE", StringComparison.InvariantCultureIgnoreCase))
			{
				return "Device";
			}
			if (licenseType.Equals("NETWORK", StringComparison.InvariantCultureIgnoreCase))
			{
				return "Concurrent";
			}
			if (licenseType.Equals("USER", StringComparison.InvariantCultureIgnoreCase))
			{
				return "User";
			}
			return licenseType;
		}

		/// <summary>
		/// Converts a list of strings to a single semicolon-delimited string
		/// </summary>
		/// <param name="strings"></param>
		/// <returns></returns>
		public static string StringListToString(this IEnumerable<string> strings)
		{
			if (strings == null || !strings.Any())
			{
				return string.Empty;
			}

			// Duplicates differing only in case collapse to whichever variant comes first. The
			// default ordering then sorts the result, for example {"b","A","a"} gives "A; b".
			var sorted = strings
				.Distinct(StringComparer.InvariantCultureIgnoreCase)
				.OrderBy(x => x)
				.ToArray();

			var itemCount = sorted.Count();

			if (itemCount == 1) // optimization for one item
			{
				return sorted[0];
			}

			var sb = new StringBuilder();
			for (var i = 0; i < itemCount; i++)
			{
				if (i > 0)
				{
					sb.Append("; ");
				}
				sb.Append(sorted[i]);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts a value in bytes to the equivalent value in gigabytes.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static int BytesToGigabytes(this long? bytes)
		{
			if (!bytes.HasValue)
			{
				return 0;
			}
			// A negative value cast to ulong becomes a very large number, unlike the long
			// overload, which returns 0.
			return BytesToGigabytes((ulong)bytes);
		}

		/// <summary>
		/// Converts a value in bytes to the equivalent value in gigabytes.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static int BytesToGigabytes(this long bytes)
		{
			if (bytes <= 0)
			{
				return 0;
			}
			return BytesToGigabytes((ulong)bytes);
		}

		/// <summary>
		/// Converts a value in bytes to the equivalent value in gigabytes.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static int BytesToGigabytes(this ulong? bytes)
		{
			if (!bytes.HasValue)
			{
				return 0;
			}
			return BytesToGigabytes(bytes.Value);
		}

		/// <summary>
		/// Converts a value in bytes to the equivalent value in gigabytes.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns></returns>
		public static int BytesToGigabytes(this ulong bytes)
		{
			if (bytes <= 0)
			{
				return 0;
			}
			// Uses binary gigabytes and rounds to the nearest whole number, so 1,610,612,736 bytes
			// (1.5 GB) gives 2 and 536,870,912 bytes gives 1.
			return (int)Math.Round(bytes / 1024.0 / 1024.0 / 1024.0);
		}
	}
}
