/*
 * Builds four inventory reports for the partial Reports class: environment variables, running
 * processes, disks and network adapters. Each method flattens one collection per computer into
 * rows that also carry the computer's name, last-seen date and scan status, ordered by computer
 * name ascending and then by the item key descending. Results of 1048574 rows or more are written
 * as CSV through FileHelpers, smaller ones as an Excel sheet through ExcelHelper. Empty results
 * and exceptions are only logged through the shared _logger, never thrown to the caller.
 */
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Common.Xml.AuditData;
using WELVAVEX.Common.Xml.Writers;
using WELVAVEX.Common.Logger;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    using Common = WELVAVEX.Common;

    /// <summary>
    /// Class for generating Excel reports
    /// </summary>
    public partial class Reports : IReports
    {
        /// <summary>
        /// Generate an environment variables report
        /// </summary>
        /// <param name="baseFileName">file name</param>
        /// <param name="_computers">list of computers</param>
        private void Report_EnvironmentVariables(string baseFileName, List<Computer> _computers)
        {
            try
            {
                // The name starts with .xlsx and is only switched to .csv further down, so the
                // "Saving Report" and "No Data" messages always show the .xlsx name.
                string filename = baseFileName + "-Report-EnvironmentVariables.xlsx";
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Application,
                    "WMI_Inventory",
                    $"Saving Report: " + filename);



                // The query is deferred, so Any, Count and the final export each run the sort and
                // projection again. For example, computers B and A, where A has PATH and TEMP,
                // give rows A/TEMP, A/PATH, then B's rows. A null EnvironmentVariables or Hardware
                // throws while the query runs and ends in the catch below.
                var data = _computers.OrderBy(o => o.Name)
                    .SelectMany(c => c.EnvironmentVariables
                        .OrderByDescending(o => o.Name)
                        .Select(s => new
                        {
                            ComputerName = c.Name,
                            s.Name,
                            s.Value,
                            c.Hardware.LastSeenDate,
                            c.LastSuccessfulScan,
                            c.HasRecentSuccessfulScan
                        }));

                // Any stops at the first row, so an empty result is found without counting
                // everything.
                if (data.Any())
                {
                    // The switch is inclusive: 1048574 rows go to CSV, while 1048573 rows still go
                    // to Excel.
                    if (data.Count() >= 1048574)
                    {
                        // For example, "scan-Report-EnvironmentVariables.xlsx" becomes
                        // "scan-Report-EnvironmentVariables.csv".
                        filename = Path.ChangeExtension(filename, "csv");
                        // The unmaterialized query is handed over, so the export enumerates it
                        // once more.
                        FileHelpers.ExportAsCSV(filename, data);
                    }
                    else
                    {
                        // The workbook is created under the .xlsx name. CreateSheet fills it from
                        // a materialized list, and the file is only written once Save runs after
                        // it.
                        var excelHelper = new ExcelHelper(filename, "ScanWin", "Environment Variables Report", "Environment Variables Report");
                        excelHelper.CreateSheet("Environment Variables", "Environment Variables Report", data.ToList());
                        excelHelper.Save();
                    }
                }
                else
                {
                    // No file is written in this case; only a warning is logged.
                    _logger.LogMessage(
                        Common.Logger.Enums.LogTo.Console_File_LogModule,
                        Common.Logger.Enums.MessageLevel.Warning,
                        "WMI_Inventory",
                        $"No Data: " + filename);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, without the stack trace, and the method
                // returns normally.
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Error,
                    "WMI_Inventory",
                    $"Environment Variables report: " + ex.Message);
            }

        }

        /// <summary>
        /// Generate a running processes report
        /// </summary>
        /// <param name="baseFileName">file name</param>
        /// <param name="_computers">list of computers</param>
        private void Report_RunningProcesses(string baseFileName, List<Computer> _computers)
        {
            // Same shape as the environment report: log, project, then choose CSV, Excel or a
            // warning.
            try
            {
                string filename = baseFileName + "-Report-RunningProcesses.xlsx";
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Application,
                    "WMI_Inventory",
                    $"Saving Report: " + filename);

                // ProcessName is renamed because an anonymous type cannot hold two properties
                // called Name, and Name already holds the computer name. Processes sort by name
                // descending within each computer.
                var data = _computers.OrderBy(o => o.Name)
                    .SelectMany(c => c.RunningProcesses
                        .OrderByDescending(o => o.Name)
                        .Select(s => new
                        {
                            Name = c.Name,
                            ProcessName= s.Name,
                            s.ExecutablePath,
                            s.CommandLine,
                            s.ProcessId,
                            s.ParentProcessId,
                            s.CreationTime,
                            c.Hardware.LastSeenDate,
                            c.LastSuccessfulScan,
                            c.HasRecentSuccessfulScan
                        }));

                // An empty result, which includes computers that have no processes, leads only to
                // the warning below.
                if (data.Any())
                {
                    // The same row threshold as the other reports decides between CSV and Excel.
                    if (data.Count() >= 1048574)
                    {
                        filename = Path.ChangeExtension(filename, "csv");
                        FileHelpers.ExportAsCSV(filename, data);
                    }
                    else
                    {
                        // The workbook and sheet titles differ from the file suffix, but the save
                        // order is the same: construct, CreateSheet, Save.
                        var excelHelper = new ExcelHelper(filename, "ScanWin", "Running Processes Report", "Running processes details");
                        excelHelper.CreateSheet("Running Processes", "Running Processes Report", data.ToList());
                        excelHelper.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(
                        Common.Logger.Enums.LogTo.Console_File_LogModule,
                        Common.Logger.Enums.MessageLevel.Warning,
                        "WMI_Inventory",
                        $"No Data: " + filename);
                }

            }
            catch (Exception ex)
            {
                // Failures anywhere in building, counting or saving land here and are only logged.
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Error,
                    "WMI_Inventory",
                    $"Running Processes report: " + ex.Message);
            }

        }


        /// <summary>
        /// Generate a disks report
        /// </summary>
        /// <param name="baseFileName">file name</param>
        /// <param name="_computers">list of computers</param>
        private void Report_Disks(string baseFileName, List<Computer> _computers)
        {
            // Disk rows come from Hardware.Disks, so a computer without Hardware throws while the
            // query runs and is caught below.
            try
            {
                string filename = baseFileName + "-Report-Disks.xlsx";
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Application,
                    "WMI_Inventory",
                    $"Saving Report: " + filename);

                // Disks sort by Device descending within each computer.
                var data = _computers.OrderBy(o => o.Name)
                    .SelectMany(c => c.Hardware.Disks
                        .OrderByDescending(o => o.Device)
                        .Select(s => new
                        {
                            Name = c.Name,
                            Device=s.Device,
                            s.Serial,
                            Size = s.Size > 0 ? (ulong)s.Size / 1024 / 1024 : 0,
                            Free = s.Free > 0 ? (ulong)s.Free / 1024 / 1024 : 0,
                            s.IsBoot,
                            c.Hardware.LastSeenDate,
                            c.LastSuccessfulScan,
                            c.HasRecentSuccessfulScan
                        }));

                // The deferred query is run here and again by Count and the export.
                if (data.Any())
                {
                    if (data.Count() >= 1048574)
                    {
                        filename = Path.ChangeExtension(filename, "csv");
                        FileHelpers.ExportAsCSV(filename, data);
                    }
                    else
                    {
                        // The sheet is filled from a list made from the same query.
                        var excelHelper = new ExcelHelper(filename, "ScanWin", "Disks Report", "Disks details");
                        excelHelper.CreateSheet("Disks", "Disks Report", data.ToList());
                        excelHelper.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(
                        Common.Logger.Enums.LogTo.Console_File_LogModule,
                        Common.Logger.Enums.MessageLevel.Warning,
                        "WMI_Inventory",
                        $"No Data: " + filename);
                }

            }
            catch (Exception ex)
            {
                // The error message names the disks report so it can be told apart from the other
                // three.
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Error,
                    "WMI_Inventory",
                    $"Disks report: " + ex.Message);
            }

        }

        /// <summary>
        /// Generate a network adapters report
        /// </summary>
        /// <param name="baseFileName">file name</param>
        /// <param name="_computers">list of computers</param>
        private void Report_NetworkAdapters(string baseFileName, List<Computer> _computers)
        {
            // Adapter rows follow the same log, project and export sequence as the methods above.
            try
            {
                string filename = baseFileName + "-Report-NetworkAdapters.xlsx";
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Application,
                    "WMI_Inventory",
                    $"Saving Report: " + filename);

                // Manufacturer and Name are renamed to ManufacturerFullName and AdapterName so
                // they don't clash with the computer's Name column. Adapters sort by Index
                // descending within each computer.
                var data = _computers.OrderBy(o => o.Name)
                    .SelectMany(c => c.Hardware.NetworkAdapters
                        .OrderByDescending(o => o.Index)
                        .Select(s => new
                        {
                            Name = c.Name,
                            Index = s.Index,
                            ManufacturerFullName = s.Manufacturer,
                            AdapterName = s.Name,
                            s.IsPhysical,
                            s.IsEnabled,
                            s.MAC,
                            s.IPs,
                            s.Subnet,
                            s.Gateway,
                            s.DNS,
                            s.DHCP,
                            c.Hardware.LastSeenDate,
                            c.LastSuccessfulScan,
                            c.HasRecentSuccessfulScan
                        }));

                if (data.Any())
                {
                    // At or above the threshold the rows go to a .csv file beside the planned
                    // .xlsx name.
                    if (data.Count() >= 1048574)
                    {
                        filename = Path.ChangeExtension(filename, "csv");
                        FileHelpers.ExportAsCSV(filename, data);
                    }
                    else
                    {
                        // The ExcelHelper arguments are file name, application name, then two
                        // titles; the sheet is created before Save writes it.
                        var excelHelper = new ExcelHelper(filename, "ScanWin", "Network Adapter Report", "Network adapter details");
                        excelHelper.CreateSheet("Network Adapters", "Network Adapters Report", data.ToList());
                        excelHelper.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(
                        Common.Logger.Enums.LogTo.Console_File_LogModule,
                        Common.Logger.Enums.MessageLevel.Warning,
                        "WMI_Inventory",
                        $"No Data: " + filename);
                }

            }
            catch (Exception ex)
            {
                // Any exception is reduced to its message and logged as an error; nothing is
                // rethrown.
                _logger.LogMessage(
                    Common.Logger.Enums.LogTo.Console_File_LogModule,
                    Common.Logger.Enums.MessageLevel.Error,
                    "WMI_Inventory",
                    $"Network Adapters report: " + ex.Message);
            }

        }
    }
}
