/*
 * Builds three kinds of inventory output from scanned computers: XML metered-usage and executable
 * records from each computer's software last-used entries, an anti-virus products report, and a
 * FlexNet Publisher license report. Each method turns the list of Computer objects into flat rows
 * with deferred LINQ queries. It enumerates those queries once to test for emptiness and again to
 * write, and logs a warning instead of writing when there are no rows. The two spreadsheet reports
 * fall back to CSV when the row count is very large. Each method catches and logs its own
 * exceptions and then returns normally, using the class's shared _logger and DATAORIGIN.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Common.Xml.AuditData;
using WELVAVEX.Common.Xml.Writers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Common.Model.Enums;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public partial class Reports : IReports
    {
        #region Private Methods

        /// <summary>
        /// Writes the metered data file and then the EXE data file from the same filtered entries:
        /// computers scanned after dateMinus90 that have last-used data, keeping only entries whose
        /// file exists. Both files share one try block, so an exception while building or writing
        /// the metered file also skips the EXE file.
        /// </summary>
        private void Report_LD_SoftwareLastUsed(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
        {
            try
            {
                var outFile = baseFileName + "-Metered Data.xml";

                // This check covers all computers regardless of scan date, so it only catches a
                // list with no usage data at all. A list whose usage data is all outside the
                // window, or whose files are all missing, passes here and is reported as No Data
                // further down.
                if (!_computers.Exists(w => w.HasSoftwareLastUsed))
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "No Data: " + outFile);
                    return;
                }

                // This takes the oldest LastUsed among computers with usage data scanned after
                // dateMinus90. It is null when no such computer has any entries.
                var periodStart = _computers
                    .Where(w => w.HasSoftwareLastUsed &&
                                w.LastSuccessfulScan > dateMinus90)
                    .SelectMany(s => s.SoftwareLastUsed)
                    .Min(o => o.LastUsed);

                // The period ends at the latest successful scan of any computer in the list, not
                // just those with usage data or inside the window. It can therefore come from a
                // computer that contributes no rows, and every record carries the same start and
                // end.
                var periodEnd = _computers
                    .OrderByDescending(o => o.LastSuccessfulScan)
                    .FirstOrDefault()?.LastSuccessfulScan;

                // Rows are grouped by computer name and, within a computer, sorted by publisher
                // then product. The query is deferred, so Any and the write loop each run it
                // again.
                var data = _computers
                    .Where(w => w.HasSoftwareLastUsed && w.LastSuccessfulScan > dateMinus90)
                    .OrderBy(o => o.Name)
                    .SelectMany(c => c.SoftwareLastUsed
                        .Where(w => w.FileExists)
                        .OrderBy(o => o.Publisher)
                    .ThenBy(o => o.Product)
                    .Select(s => new MeteredExeDataRecord
                    {
                        DeviceName = c.Name,
                        FileName = s.FileName,
                        FileSize = s.FileSize.ToString(),
                        FileVersion = s.Version,
                        PeriodStart = periodStart,
                        PeriodEnd = periodEnd,
                        LastUsageDate = s.LastUsed
                    }));

                if (data.Any())
                {
                    var w = new MeteredDataWriter();
                    w.Open(outFile, DATAORIGIN);
                    // Records failing IsValid are dropped one by one; if every record fails, the
                    // file is still opened and closed with no records in it.
                    foreach (var d in data.Where(r => r.IsValid()))
                        w.WriteRecord(d);
                    w.Close();
                }
                else
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "No Data: " + outFile);
                }

                // Builds the EXE rows with the same filter and order as the metered rows. The path
                // is split by position: for a FilePath of C:\Tools\app.exe, DriveLetter takes the
                // first character, C, and FilePath keeps everything from index 2, \Tools\app.exe.
                // FileDate is one fixed UTC value for every row rather than a value taken from the
                // entry.
                var spData = _computers
                    .Where(w => w.HasSoftwareLastUsed && w.LastSuccessfulScan > dateMinus90)
                    .OrderBy(o => o.Name)
                    .SelectMany(c => c.SoftwareLastUsed
                        .Where(w => w.FileExists)
                        .OrderBy(o => o.Publisher)
                        .ThenBy(o => o.Product)
                        .Select(s => new ExeDataRecord
                        {
                            ComputerName = c.Name,
                            DriveLetter = s.FilePath?.Substring(0, 1),
                            FilePath = s.FilePath?.Substring(2),
                            FileName = s.FileName,
                            FileSize = s.FileSize.Value,
                            FileDate = new DateTime(2000, 01, 01, 0, 0, 0, DateTimeKind.Utc),
                            Manufacturer = s.Publisher,
                            Product = s.Product,
                            Version = s.Version,
                            Description = s.Description
                        }));

                // The output name is reassigned here so the No Data warning below names the EXE
                // file rather than the metered one.
                outFile = baseFileName + "-EXE Data.xml";
                if (spData.Any())
                {
                    ExeWriter e = new ExeWriter();
                    e.Open(outFile, DATAORIGIN);
                    foreach (var d in spData.Where(w => w.IsValid()))
                        e.WriteRecord(d);

                    e.Close();
                }
                else
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "No Data: " + outFile);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without a stack trace, and the method then
                // returns normally.
                _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", "Error saving Software Last Used Data: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds one row per anti-virus product per computer, then adds a placeholder row for each
        /// non-server computer with a successful scan but no products, so unprotected workstations
        /// still appear. Servers without products and computers never successfully scanned are left
        /// out.
        /// </summary>
        private void Report_AntiVirusProducts(string baseFileName, List<Computer> _computers)
        {
            try
            {
                var file = baseFileName + "-Report-AntiVirusProducts.xlsx";
                _logger.LogMessage(LogTo.Both, MessageLevel.Information, "WMI_Inventory", "Saving Report: " + file);

                // The bool? casts give both projections the same anonymous type, which Concat
                // needs; placeholder rows have an empty Product and null Enabled and UpToDate. The
                // final sort by computer name then product overrides the per-computer descending
                // product order and places a computer's empty-product row before any named
                // product.
                var data = _computers
                    .OrderBy(o => o.Name)
                    .SelectMany(c => c.AntiVirusProducts
                        .OrderByDescending(o => o.Name)
                        .Select(s => new
                        {
                            Computer_Name = c.Name,
                            Product = s.Name,
                            Enabled = (bool?)s.Enabled,
                            UpToDate = (bool?)s.UpToDate,
                            Last_Seen = c.Hardware.LastSeenDate,
                            LastSuccessfulScan = c.LastSuccessfulScan,
                            HasRecentSuccessfulScan = c.HasRecentSuccessfulScan
                        }))
                    .Concat(
                        _computers
                            .Where(w => w.HasSuccessfulScan && !w.HasAntiVirusProducts && !w.IsServer)
                            .Select(c => new
                            {
                                Computer_Name = c.Name,
                                Product = string.Empty,
                                Enabled = (bool?)null,
                                UpToDate = (bool?)null,
                                Last_Seen = c.Hardware.LastSeenDate,
                                LastSuccessfulScan = c.LastSuccessfulScan,
                                HasRecentSuccessfulScan = c.HasRecentSuccessfulScan
                            })
                    )
                    .AsEnumerable()
                    .OrderBy(o => o.Computer_Name)
                    .ThenBy(o => o.Product);

                if (data.Any())
                {
                    // At 1048574 rows or more the report is written as CSV, with the extension
                    // changed from .xlsx to .csv: 1048574 rows give a .csv file, 1048573 rows an
                    // .xlsx workbook. Count enumerates the query again, and ToList below
                    // materialises it once more for the sheet.
                    if (data.Count() >= 1048574)
                    {
                        file = Path.ChangeExtension(file, "csv");
                        FileHelpers.ExportAsCSV(file, data);
                    }
                    else
                    {
                        var helper = new ExcelHelper(file, "ScanWin", "Anti-Virus Products Report",
                                                     "Workstation Deployed Anti-Virus Products and State");
                        helper.CreateSheet("Anti-Virus Products", "Anti-Virus Products Report", data.ToList(), new SheetOptions());
                        helper.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "No Data: " + file);
                }

            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", "Anti-Virus Products report: " + ex.Message);
            }
        }

        /// <summary>
        /// Flattens license data to one row per license file entry, repeating the server's process,
        /// vendor daemon, license file, log file and start time on each row. A server with no
        /// entries, or a computer with no servers, adds no rows. Rows stay in build order with no
        /// final sort: computers by name, servers by process descending, entries as stored.
        /// </summary>
        private void Report_FlexLmLicenses(string baseFileName, List<Computer> _computers)
        {
            try
            {
                var file = baseFileName + "-Report-FlexNetPublisherLicenses.xlsx";
                _logger.LogMessage(LogTo.Both, MessageLevel.Information, "WMI_Inventory", "Saving Report: " + file);

                var data = _computers
                    .OrderBy(o => o.Name)
                    .SelectMany(c => c.FlexLmLicenseServers
                        .OrderByDescending(o => o.Process)
                        .SelectMany(l => l.LicenseFileServerEntries
                            .Select(s => new
                            {
                                Computer_Name = c.Name,
                                Process = l.Process,
                                Vendor_Daemon_Process = l.VendorProcess,
                                Licence_File = l.LicenseFile,
                                Log_File = l.LogFile,
                                Value = s.Value,
                                ValueType = s.ValueType,
                                Started = l.Started,
                                Last_Seen_Date = c.Hardware.LastSeenDate,
                                LastSuccessfulScan = c.LastSuccessfulScan,
                                HasRecentSuccessfulScan = c.HasRecentSuccessfulScan
                            })));

                if (data.Any())
                {
                    // Uses the same CSV fallback threshold as the anti-virus report, and ToList
                    // below enumerates the deferred query yet again.
                    if (data.Count() >= 1048574)
                    {
                        file = Path.ChangeExtension(file, "csv");
                        FileHelpers.ExportAsCSV(file, data);
                    }
                    else
                    {
                        var helper = new ExcelHelper(file, "ScanWin", "FlexNet Publisher License Report","FlexNet Publisher (FlexLM) license server and license file details");
                        helper.CreateSheet("FlexNet Publisher", "FlexNet Publisher License Report", data.ToList(), new SheetOptions());
                        helper.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "No Data: " + file);
                }

            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory",
                                   "FlexNet Publisher License report: " + ex.Message);
            }
        }

        #endregion

    }
}
