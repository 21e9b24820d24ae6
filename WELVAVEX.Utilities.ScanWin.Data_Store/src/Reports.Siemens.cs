/*
 * Builds a multi-sheet Excel workbook that summarises Siemens-related inventory data for a list of
 * scanned computers. Report_Siemens derives one LINQ query per sheet from the computers, plus the
 * data store's log. It then hands each result to ExcelHelper.CreateSheet and saves the workbook.
 * Logging goes through the class's _logger field, and any exception is logged there and not
 * rethrown, so callers cannot tell whether the report was written.
 */
namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using WELVAVEX.Common.Logger;
    using WELVAVEX.Common.Logger.Enums;
    using WELVAVEX.Common.Utilities.Helpers;
    using WELVAVEX.Utilities.ScanWin.Common;
    using WELVAVEX.Utilities.ScanWin.Common.Model;
    using WELVAVEX.Utilities.ScanWin.Common.Model.Enums;

    using Computer = WELVAVEX.Utilities.ScanWin.Common.Model.Computer;
    using FileInformation = Common.Model.FileInformation;
    using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;

    #endregion

    public partial class Reports : IReports
    {
		/// <summary>
		/// Most queries below are deferred and only run when ToList is called for their sheet, so
		/// an exception raised inside a projection surfaces during sheet creation and is still
		/// caught by the handler at the end.
		/// </summary>
		private void Report_Siemens(string baseFileName, List<Computer> _computers)
		{
			try
			{
				// For example, a baseFileName of "scan01" gives "scan01-Report-Summary.xlsx".
				var saveFile = baseFileName + "-Report-Summary.xlsx";

				_logger.LogMessage(LogTo.FileAndConsole, MessageLevel.Normal, "WMI_Inventory", "Saving Report: " + saveFile);

				// Counts decoded entries with content type SiemensTeamcenter and type
				// ConsumerViolation, both compared case-insensitively. The filter is the same as
				// the TC Consumer Violations sheet's, so this count equals that sheet's row count.
				var consumerViolationCount = _computers.Where(w => w.HasFiles).SelectMany(c => c.Files.Where(w => w.DecodedContents.Any()).SelectMany(f => f.DecodedContents.Where(w => w.DecodedContentType.Equals("SiemensTeamcenter", StringComparison.InvariantCultureIgnoreCase) && w.Type.Equals("ConsumerViolation", StringComparison.InvariantCultureIgnoreCase)))).Count();
				// True as soon as any file published by Siemens has a name starting with TC_,
				// case-insensitively.
				var teamCenterCollected = _computers.Where(w => w.HasFiles).SelectMany(c => c.Files.Where(w => w.Publisher.Equals("Siemens", StringComparison.InvariantCultureIgnoreCase) && w.FileName.StartsWith("TC_", StringComparison.InvariantCultureIgnoreCase))).Any();

				var summary = new List<SummaryItem>
				{
					new SummaryItem
					{
						// Computers without a successful scan count only toward Discovered and
						// NotInventoried, so Inventoried plus NotInventoried always equals
						// Discovered. The error, install and uninstall counts consider only
						// successfully scanned computers.
						AssetsDiscovered = _computers.Count,
						AssetsInventoried = _computers.Count(w => w.HasSuccessfulScan),
						AssetsNotInventoried = _computers.Count(w => !w.HasSuccessfulScan),
						AssetsInventoriedWithErrors = _computers.Count(w => w.HasSuccessfulScan && w.Errors.Exists(x => x.Level == SwLogLevel.Error)),
						AssetsWithInstalls = _computers.Count(w => w.HasSuccessfulScan && w.HasSoftwareInstall),
						AssetWithUninstalls = _computers.Count(w => w.HasSuccessfulScan && w.HasSoftwareLogs),
						AssetsWithBorrowedLicense = _computers.Count(w => w.HasSiemensClientLicenseBorrowing()),
						LicenseServersBorrowedCount = _computers.CountSiemensServerLicenseBorrowed(),
						TeamcenterConsumerViolationsCount = consumerViolationCount,
						TeamcenterReportsCollected = teamCenterCollected,
						FirstScan = _computers.Select(s => s.ScanStart).Min(),
						LastScan = _computers.Select(s => s.ScanStart).Max(),
						ScanWinVersion = _computers.Where(x => x.ScannerVersion != null).Select(x => x.ScannerVersion).ToList().StringListToString(),
					}
				};

				// One row per successfully scanned computer, ordered by name. Empty MACs are
				// dropped and the rest are deduplicated, sorted and joined with ";", so adapters
				// reporting BB, AA and BB give "AA;BB".
				var devices = _computers.Where(w => w.HasSuccessfulScan).OrderBy(o => o.Name).Select(s => new
				{
					Name = s.Name,
					Domain = s.Hardware.Domain,
					OS = s.Hardware.OperatingSystem,
					IP_Address = s.Hardware.IpAddress,
					Type = s.Hardware.Class,
					Virtual = s.Hardware.IsVirtualString,
					User = s.Hardware.User,
					MAC_Address = string.Join(";", s.Hardware.NetworkAdapters.Where(w => !string.IsNullOrEmpty(w.MAC)).Select(n => n.MAC).Distinct().OrderBy(o => o)),
					Language = s.Hardware.LcidCode,
					TimeZone = s.Hardware.TimeZone
				});

				// Groups install records from successfully scanned computers by publisher, product
				// and version. Count is the number of records in each group, so one version
				// installed on three computers yields a single row with Count 3.
				var softwareInstalls = _computers.Where(w => w.HasSuccessfulScan && w.HasSoftwareInstall).SelectMany(s => s.SoftwareInstalls.OrderBy(o => o.Publisher).ThenBy(o => o.Product).ThenBy(o => o.Version).Select(i => new
				{
					Name = s.Name,
					i.Publisher,
					i.Product,
					i.Version
				})).GroupBy(g => new { g.Publisher, g.Product, g.Version }).Select(
					key => new
					{
						key.Key.Publisher,
						key.Key.Product,
						key.Key.Version,
						Count = key.Count()
					});

				// Unlike the product summary, this sheet includes every computer whatever its scan
				// state, with one row per install record.
				var softwareAll = _computers.OrderBy(o => o.Name).SelectMany(s => s.SoftwareInstalls.OrderBy(o => o.Publisher).ThenBy(o => o.Product).Select(i => new
				{
					Name = s.Name,
					i.Publisher,
					i.Product,
					i.Version,
					i.InstallDate,
					i.InstallPath,
					s.Hardware.LastSeenDate,
					s.LastSuccessfulScan,
					s.HasRecentSuccessfulScan
				}));


				// One row per license file entry of each FlexLm server, ordered by computer name
				// and then by process name descending.
				var licenseServers = _computers.OrderBy(o => o.Name)
					.SelectMany(c => c.FlexLmLicenseServers.OrderByDescending(o => o.Process)
						.SelectMany(l => l.LicenseFileServerEntries
							.Select(s => new { Name = c.Name, l.Process, l.VendorProcess, l.LicenseFile, l.LogFile, License_Value = s.Value, License_Value_Type = s.ValueType, l.Started })));

				// Drops entries whose value type is NotDefined and the exact, case-sensitive
				// values ANY and DEMO. The rest are ordered by type name and then by value.
				var licenseServersReport = licenseServers.Where(w => w.License_Value_Type != LicenseValueType.NotDefined && !w.License_Value.Equals("ANY") && !w.License_Value.Equals("DEMO")).Select(s => new KvpReportItem { Key = s.License_Value_Type.ToString(), Value = s.License_Value }).OrderBy(o => o.Key).ThenBy(o => o.Value).Distinct();

				// Each decoded entry of a file described as Get Client Files becomes one computer,
				// key and value row.
				var clientConfigFile = _computers.Where(w => w.HasFiles).SelectMany(c => c.Files.Where(w => w.Description.Equals("Get Client Files", StringComparison.InvariantCultureIgnoreCase))
					.SelectMany(f => f.DecodedContents.Select(d => new ComputerKvpReportItem { Computer = c.Name, Key = d.Description, Value = d.Product })));

				// Within each computer, rows are ordered by the variable's value, not its name.
				var environmentVariables = _computers.Where(w => w.HasEnvironmentVariables).OrderBy(o => o.Name).SelectMany(c => c.EnvironmentVariables.OrderBy(o => o.Value).Select(s => new { c.Name, Property = s.Name, Value = s.Value }));

				// Includes every computer, with each one's log entries newest first and ties
				// ordered by publisher and then product.
				var uninstalls = _computers.OrderBy(o => o.Name).SelectMany(c => c.SoftwareLogs.OrderByDescending(o => o.Date).ThenBy(o => o.Publisher)
				   .ThenBy(o => o.Product).Select(s => new
				   {
					   Name = c.Name,
					   s.Date,
					   s.Action,
					   s.Publisher,
					   s.Product,
					   s.Version,
					   s.User,
					   c.Hardware.LastSeenDate,
					   c.LastSuccessfulScan,
					   c.HasRecentSuccessfulScan
				   }));

				// Only entries whose file still exists are kept, so the FileExists column is
				// always true.
				var softwareLastUsed = _computers.Where(w => w.HasSoftwareLastUsed).OrderBy(o => o.Name).SelectMany(c => c.SoftwareLastUsed.Where(w => w.FileExists).OrderBy(o => o.Publisher).ThenBy(o => o.Product).Select(s => new
				{
					Name = c.Name,
					s.PrefetchFileName,
					s.FilePath,
					s.FileName,
					s.LastUsed,
					s.FileExists,
					s.Publisher,
					s.Product,
					s.Version,
					s.FileSize
				}));

				// The column names differ from the source properties: RegistryKey takes Name and
				// RegistryPath takes Key.
				var registryKeys = _computers.Where(w => w.HasRegistryKeys).OrderBy(o => o.Name).SelectMany(c => c.RegistryKeys.OrderBy(o => o.Publisher).ThenBy(o => o.Package).ThenBy(o => o.Name).Select(s => new
				{
					Device = c.Name,
					RegistryKey = s.Name,
					RegistryKeyValue = s.Value,
					RegistryPath = s.Key
				}));

				// The CreationDate column is filled from the entry's Type. The content type is
				// matched here with case-sensitive equality, unlike the Teamcenter filters.
				var compositeIDs = _computers.OrderBy(o => o.Name).Where(w => w.HasFiles).SelectMany(c => c.Files.SelectMany(p => p.DecodedContents.Where(w => w.DecodedContentType == "SiemensGetCID").OrderBy(o => o.Serial).Select(s => new
				{
					Device = c.Name,
					CID = s.Serial,
					CreationDate = s.Type
				})));

				// Files whose names start with KK, case-insensitively, listed per computer in
				// file-name order.
				var kkFiles = _computers.OrderBy(o => o.Name).Where(w => w.HasFiles).SelectMany(c => c.Files.Where(w => w.FileName.StartsWith("KK", StringComparison.InvariantCultureIgnoreCase)).OrderBy(o => o.FileName).Select(s => new
				{
					Device = c.Name,
					s.FileName,
					s.DateFound
				}));

				// Uses the same filter as consumerViolationCount, with one row per violation
				// giving its Product as the community.
				var siemensViolations = _computers.Where(w => w.HasFiles).SelectMany(c => c.Files.Where(w => w.DecodedContents.Any()).SelectMany(f => f.DecodedContents.Where(w => w.DecodedContentType.Equals("SiemensTeamcenter", StringComparison.InvariantCultureIgnoreCase) && w.Type.Equals("ConsumerViolation", StringComparison.InvariantCultureIgnoreCase)).Select(d => new
				{
					Device = c.Name,
					TeamcentCommunity = d.Product
				})));

				// The data store's log entries, newest first.
				var dataStoreLog = _datastore.DataStoreInstance.Log.OrderByDescending(o => o.TimeStamp);

				// Sheets are created in this order, and each ToList call runs its query at this
				// point. The summary list is already materialised.
				var report = new ExcelHelper(saveFile, "ScanWin", "Summary Report", "Summary Report");
				report.CreateSheet("Summary", "Summary", summary, new SheetOptions());
				report.CreateSheet("Device Summary", "Device Summary", devices.ToList(), new SheetOptions());
				report.CreateSheet("Product Summary", "Product Summary", softwareInstalls.ToList(), new SheetOptions());
				report.CreateSheet("Software Installs", "Software Installs", softwareAll.ToList(), new SheetOptions());
				report.CreateSheet("License Servers", "License Servers", licenseServers.ToList(), new SheetOptions());
				report.CreateSheet("Configuration Summary", "Configuration Summary", licenseServersReport.ToList(), new SheetOptions());
				report.CreateSheet("Client Config File", "Client Config File", clientConfigFile.ToList(), new SheetOptions());
				report.CreateSheet("Environment Variables", "Environment Variables", environmentVariables.ToList(), new SheetOptions());
				report.CreateSheet("Registry Keys", "Registry Keys", registryKeys.ToList(), new SheetOptions());
				report.CreateSheet("Software Last Used", "Software Last Used", softwareLastUsed.ToList(), new SheetOptions());
				report.CreateSheet("Uninstalls", "Uninstalls", uninstalls.ToList(), new SheetOptions());
				report.CreateSheet("Composite IDs", "Composite IDs", compositeIDs.ToList(), new SheetOptions());
				report.CreateSheet("TC Consumer Violations", "Teacmcenter Consumer Violations", siemensViolations.ToList(), new SheetOptions());
				report.CreateSheet("KK Files", "KK Files", kkFiles.ToList(), new SheetOptions());
				report.CreateSheet("DataStore Log", "DataStore Log", dataStoreLog.ToList(), new SheetOptions());

				report.Save(null);
			}
			catch (Exception ex)
			{
                    // Only the exception message is logged, and the method then returns normally.
                    _logger.LogMessage(LogTo.FileAndConsole, MessageLevel.Error, "WMI_Inventory", "Error saving Siemens report: " + ex.Message);
			}
		}
    }
}
