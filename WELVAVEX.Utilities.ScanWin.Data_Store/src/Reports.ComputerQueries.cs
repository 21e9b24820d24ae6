/*
 * Builds Excel workbook reports from a list of scanned computers: scan status with per-computer
 * errors, Exchange Server instances, and files found. Each method appends a fixed suffix to
 * baseFileName to get the workbook path, logs it, and projects the computers into anonymous-type
 * rows with LINQ. It writes a workbook through ExcelHelper only when there are rows, and otherwise
 * logs a No Data warning. Exceptions are caught and logged as Critical rather than rethrown. The
 * methods share only the _logger field and need no particular call order.
 */
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    // -----------------------------------------------------------------------------------------
    // --------------------------- C O M P U T E R   Q U E R I E S   L I S T -------------------
    // -----------------------------------------------------------------------------------------

    #region Computer Queries

    #region Scan Status

    public partial class Reports : IReports
    {
        /// <summary>
        /// ScanDuration is in seconds and falls to zero unless ScanFinish is after ScanStart: a
        /// start of 10:00:00 and finish of 10:02:30 give 150, while an unset or earlier finish
        /// gives 0. HasFriendly is true only when LastSuccessfulScan is set and strictly later than
        /// dateMinus90. The error rows hold one row per entry in a computer's Errors, so a computer
        /// with no errors adds no row to that sheet.
        /// </summary>
        private void Report_ScanStatus(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
        {
            try
            {
                // With a baseFileName of "scan" the workbook is written as
                // "scan-Report-ScanStatus.xlsx".
                var fullPath = baseFileName + "-Report-ScanStatus.xlsx";
                _logger.LogMessage(LogTo.Console, MessageLevel.Debug, "WMI_Inventory", $"Saving Report: {fullPath}");

                // Create Report Data
                var statusRows = _computers
                    .OrderBy(o => o.DiscoveryName)
                    .Select(s => new
                    {
                        s.DiscoveryName,
                        s.ConnectedIpAddress,
                        s.Name,
                        s.Hardware.Domain,
                        StartDate = s.ScanStart,
                        ScanDuration = (s.ScanFinish > s.ScanStart) ? (s.ScanFinish - s.ScanStart).TotalSeconds : 0,
                        ErrorMessage = s.ErrorMessage.RemoveExtendedCharacters(),
                        s.LastSuccessfulScan,
                        s.HasRecentSuccessfulScan,
                        s.HasSoftwareInstall,
                        s.HasSqlInstance,
                        s.HasExchangeInstance,
                        s.HasSerialNumbers,
                        s.HasSoftwareLogs,
                        s.HasAntiVirusProducts,
                        s.HasEnvironmentVariables,
                        s.HasSoftwareLastUsed,
                        s.HasErrors,
                        s.HasFiles,
                        s.HasRunningProcesses,
                        s.HasRegistryKeys,
                        HasActiveDirectory = (s.ActiveDirectory.QueryDate.HasValue),
                        s.IsDiscoverOnly,
                        s.IsActiveDirectoryOnly,
                        HasFriendly = s.LastSuccessfulScan.HasValue && s.LastSuccessfulScan.Value > dateMinus90,
                        s.ScannerVersion
                    });

                // Create Report - Scan Errors
                var errorRows = _computers.OrderBy(o => o.DiscoveryName)
                    .SelectMany(c => c.Errors.Select(e => new
                    {
                        c.DiscoveryName,
                        c.ConnectedIpAddress,
                        c.Name,
                        c.Hardware.Domain,
                        StartDate = c.ScanStart,
                        Level = e.Level,
                        Source = e.Source,
                        Message = e.Message
                    }));

                // statusRows and errorRows are deferred LINQ queries, so each Any() and ToList()
                // below re-runs the ordering and projection over _computers; an empty _computers
                // list gives no workbook, only the No Data warning.
                if (statusRows.Any() || errorRows.Any())
                {
                    // The workbook is only created once at least one of the two sheets has rows.
                    var excel = new ExcelHelper(fullPath, "ScanWin", "Scan Status Report", "Computer Scan Status");

                    // Each sheet is added only if it has rows, so a run with errors but no status
                    // rows still gets a workbook holding just the Scan Errors sheet.
                    if (statusRows.Any()) excel.CreateSheet("Scan Status", "Computer Scan Status Report", statusRows.ToList(), new SheetOptions());
                    if (errorRows.Any()) excel.CreateSheet("Scan Errors", "Computer Scan Errors Report", errorRows.ToList(), new SheetOptions());

                    // Save comes after both CreateSheet calls so that each added sheet is written
                    // to the file.
                    excel.Save();
                }
                else
                {
                    _logger.LogMessage(LogTo.Console, MessageLevel.Warning, "WMI_Inventory", $"No Data: {fullPath}");
                }
            }
            catch (Exception ex)
            {
                // The queries are deferred, so an exception thrown while projecting a computer is
                // raised inside this try and lands here. Only the exception message is logged, and
                // the caller continues.
                _logger.LogMessage(LogTo.Console, MessageLevel.Critical, "WMI_Inventory", $"Error saving Scan Status report: {ex.Message}");
            }
        }
    }

    #endregion

    #region Exchange Instances

    public partial class Reports : IReports
    {
        /// <summary>
        /// Only computers whose ExchangeInstance has a ScanDate are reported, sorted by Name, one
        /// row each. Vendor is the constant "Microsoft" for every row.
        /// </summary>
        private void Report_ExchangeInstances(string baseFileName, List<Computer> _computers)
        {
            try
            {
                // For a baseFileName of "scan" this gives "scan-Report-ExchangeInstances.xlsx".
                var fullPath = baseFileName + "-Report-ExchangeInstances.xlsx";
                _logger.LogMessage(LogTo.Console, MessageLevel.Debug, "WMI_Inventory", $"Saving Report: {fullPath}");

                // Create Report Data
                var data = _computers.Where(w => w.ExchangeInstance.ScanDate.HasValue).OrderBy(o => o.Name)
                    .Select(c => new
                    {
                        c.DiscoveryName,
                        c.Name,
                        Vendor = "Microsoft",
                        Product = c.ExchangeInstance.Product,
                        Edition = c.ExchangeInstance.Edition,
                        Version = c.ExchangeInstance.Version,
                        Roles = c.ExchangeInstance.Roles,
                        ScanDate = c.ExchangeInstance.ScanDate
                    });

                // When no computer has an Exchange scan date, no file is written and only the
                // warning is logged.
                if (data.Any())
                {
                    var excel = new ExcelHelper(fullPath, "ScanWin", "Exchange Instances Report", "Exchange Server Instances");
                    excel.CreateSheet("Exchange Instances", "Exchange Server Instances Report", data.ToList(), new SheetOptions());
                    excel.Save();
                }
                else
                {
                    _logger.LogMessage(LogTo.Console, MessageLevel.Warning, "WMI_Inventory", $"No Data: {fullPath}");
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed so that the caller carries on after this report fails.
                _logger.LogMessage(LogTo.Console, MessageLevel.Critical, "WMI_Inventory", $"Error saving Exchange Instance report: {ex.Message}");
            }
        }
    }

    #endregion

    #region Files

    public partial class Reports : IReports
    {
        /// <summary>
        /// Computers with a null or empty Files collection are skipped. Each remaining file becomes
        /// one row, ordered by computer Name, carrying the computer's LastSeenDate and
        /// LastSuccessfulScan. HasText is true when FileContents is not null, HasDocument when
        /// DecodedContents has any entries, and the decoded entries are turned into one cell string
        /// by GetFileDecodedContentsAsString.
        /// </summary>
        private void Report_Files(string baseFileName, List<Computer> _computers)
        {
            try
            {
                // For a baseFileName of "scan" this gives "scan-Report-Files.xlsx".
                var fullPath = baseFileName + "-Report-Files.xlsx";
                _logger.LogMessage(LogTo.Console, MessageLevel.Debug, "WMI_Inventory", $"Saving Report: {fullPath}");

                // Create Report Data
                var data = _computers.Where(w => w.Files != null && w.Files.Any()).OrderBy(o => o.Name)
                .SelectMany(c => c.Files.Select(s => new
                {
                    c.Name,
                    s.Publisher,
                    s.Description,
                    s.DateFound,
                    s.FilePath,
                    s.FileName,
                    HasText = s.FileContents != null,
                    HasDocument = s.DecodedContents.Any(),
                    DecodedContents = GetFileDecodedContentsAsString(s.DecodedContents),
                    c.Hardware.LastSeenDate,
                    c.LastSuccessfulScan
                }));

                // Any() runs the query, including GetFileDecodedContentsAsString, up to the first
                // row, and ToList() below runs it again in full.
                if (data.Any())
                {
                    var excel = new ExcelHelper(fullPath, "ScanWin", "Files Report", "Files Report");
                    // All file rows go onto a single Files sheet.
                    excel.CreateSheet("Files", "Files Report", data.ToList(), new SheetOptions());
                    excel.Save();
                }
                else
                {
                    // Reached when no computer has any files.
                    _logger.LogMessage(LogTo.Console, MessageLevel.Warning, "WMI_Inventory", $"No Data: {fullPath}");
                }
            }
            catch (Exception ex)
            {
                // An exception raised while building the rows or saving the workbook is only
                // logged here.
                _logger.LogMessage(LogTo.Console, MessageLevel.Critical, "WMI_Inventory", $"Error saving Files report: {ex.Message}");
            }
        }
    }

    #endregion

    #endregion
}
