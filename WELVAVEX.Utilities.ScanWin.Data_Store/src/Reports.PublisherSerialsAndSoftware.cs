/*
 * Builds one Excel workbook per publisher name returned by GetPublishersFromSerialNumbers, using
 * only computers whose last successful scan is after the cutoff date. For each publisher it
 * gathers four row sets: serial numbers, software installs, software log entries, and found files
 * with their decoded contents. It adds a sheet only for sets that have rows, then saves the
 * workbook. Any exception is logged to the console and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Utilities.ScanWin.Common.Model;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
	public partial class Reports : IReports
	{
		/// <summary>
		/// Every query uses a strict greater-than on LastSuccessfulScan, so a computer scanned
		/// exactly at dateMinus90 is left out.
		/// </summary>
		private void Report_PublisherSerialsAndSoftware(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
		{
			try
			{
				var publishers = GetPublishersFromSerialNumbers();

				// This name only reaches the no-data warning; inside the loop it is replaced with
				// a per-publisher name.
				var absoluteFilepath = baseFileName + "-Report-PublisherSerialsAndSoftware.xlsx";

				if (publishers.Any())
				{
					foreach (var publisher in publishers)
					{

						// Installs match the publisher by case-insensitive substring, so "Acme"
						// also pulls rows published as "Acme Tools Ltd". Serials and files match
						// by case-insensitive equality. These queries are lazy: each runs once for
						// Any and again for ToList further down.
						var installs = _computers
							.Where(w => w.LastSuccessfulScan > dateMinus90)
							.OrderBy(o => o.Name)
							.SelectMany(c => c.SoftwareInstalls.Where(w => w.Publisher.Contains(publisher, StringComparison.InvariantCultureIgnoreCase))
								.Select(s => new
								{
									Hostname = c.Name,
									Domain = c.Hardware.Domain,
									Publisher = s.Publisher,
									Product = s.Product,
									Version = s.Version,
									InstallPath = s.InstallPath,
									InstallDate = s.InstallDate,
									ScanDate = s.ScanDate
								})
							);

						// Computers are first narrowed with HasSerialNumbers and
						// ContainsPublisher, and each remaining serial record must then equal the
						// publisher name.
						var serials = _computers
							.Where(w => w.LastSuccessfulScan > dateMinus90)
							.Where(w => w.HasSerialNumbers && ContainsPublisher(publisher, w.SerialNumbers.Select(s => s.Publisher)))
							.OrderBy(o => o.Name)
							.SelectMany(c => c.SerialNumbers
								.Where(w => w.Publisher.Equals(publisher, StringComparison.InvariantCultureIgnoreCase))
								.OrderBy(o => o.Publisher)
								.ThenBy(o => o.Description)
								.Select(s => new
								{
									Hostname = c.Name,
									Domain = c.Hardware.Domain,
									Publisher = s.Publisher,
									Description = s.Description,
									Product = s.Product,
									Version = s.Version,
									Serial = s.Serial,
									Type = s.Type
								})
							);

						// File rows are ordered by path within each computer, and the decoded
						// contents are turned into text for the Contents column.
						var files = _computers
							.Where(w => w.LastSuccessfulScan > dateMinus90)
							.Where(w => w.HasFiles && ContainsPublisher(publisher, w.Files.Select(s => s.Publisher)))
							.OrderBy(o => o.Name)
							.SelectMany(c => c.Files
								.Where(w => w.Publisher.Equals(publisher, StringComparison.InvariantCultureIgnoreCase))
								.OrderBy(o => o.Publisher)
								.ThenBy(o => o.FilePath)
								.Select(s => new
								{
									Hostname = c.Name,
									Domain = c.Hardware.Domain,
									Publisher = s.Publisher,
									Description = s.Description,
									FilePath = s.FilePath,
									FileName = s.FileName,
									DateFound = s.DateFound,
									Contents = GetFileDecodedContentsAsString(s.DecodedContents)
								})
							);

						// Like installs, log entries match by substring, and within each computer
						// they are listed newest first.
						var slogs = _computers
							.Where(w => w.LastSuccessfulScan > dateMinus90)
							.Where(w => w.HasSoftwareLogs && ContainsPublisher(publisher, w.SoftwareLogs.Select(s => s.Publisher)))
							.OrderBy(o => o.Name)
							.SelectMany(c => c.SoftwareLogs
								.Where(w => w.Publisher.Contains(publisher, StringComparison.InvariantCultureIgnoreCase))
								.OrderByDescending(o => o.Date)
								.ThenBy(o => o.Publisher)
								.ThenBy(o => o.Product)
								.Select(s => new
								{
									Hostname = c.Name,
									Domain = c.Hardware.Domain,
									Date = s.Date,
									Action = s.Action,
									Publisher = s.Publisher,
									Product = s.Product,
									Version = s.Version,
									User = s.User,
									LastSeenDate = c.Hardware.LastSeenDate,
									LastSuccessfulScan = c.LastSuccessfulScan,
									RecentScan = c.HasRecentSuccessfulScan
								})
							);

						// The publisher text goes straight into the file name, so "Acme" gives
						// baseFileName plus "-Report-PublisherSerialsAndSoftware-Acme.xlsx".
						absoluteFilepath = baseFileName + "-Report-PublisherSerialsAndSoftware-" + publisher + ".xlsx";

						_logger.LogMessage(LogTo.Console, MessageLevel.Debug, "WMI_Inventory", "Saving Report: " + absoluteFilepath);

						var excelHelper = new ExcelHelper(absoluteFilepath, "ScanWin", "Publisher Serials and Software Report", publisher);

						// Sheets are added in the order serials, installs, software log, files.
						// The workbook is saved even when all four sets are empty.
						if (serials.Any())
							excelHelper.CreateSheet(publisher + " Serials", publisher + " Serial Numbers", serials.ToList(), new SheetOptions());

						if (installs.Any())
							excelHelper.CreateSheet(publisher + " Installs", publisher + " Software Installs", installs.ToList(), new SheetOptions());

						if (slogs.Any())
							excelHelper.CreateSheet(publisher + " Software Log", publisher + " Software Installs and Uninstalls",	slogs.ToList(), new SheetOptions());

						if (files.Any())
							excelHelper.CreateSheet(publisher + " Files", publisher + " Files and Decoded Contents", files.ToList(), new SheetOptions());

						excelHelper.Save(null);
					}
				}
				else
				{
					// Reached only when no publishers were found, so no workbook is written.
					_logger.LogMessage(LogTo.Console, MessageLevel.Warn, "WMI_Inventory", "No Data: " + absoluteFilepath);
				}

			}
			catch (Exception ex) { _logger.LogMessage(LogTo.Console, MessageLevel.Error, "WMI_Inventory", "Error saving Publisher Serials and Software report: " + ex.Message); }
		}

	}
}
