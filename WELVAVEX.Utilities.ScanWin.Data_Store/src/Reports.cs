/*
 * Builds Excel inventory reports from the computers held in the shared data store, one workbook
 * per topic, each named from a caller-supplied base path plus a fixed suffix. The constructor
 * takes the logger, options and data store from their shared instances, and SaveReports reads the
 * computer list, works out a "last seen" cutoff date and calls each enabled report method. Each
 * report method projects the computers with a LINQ query, writes a workbook if any rows result and
 * logs a warning otherwise. Each method also catches and logs its own exceptions, so one failing
 * report does not stop the ones after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;

using WELVAVEX.Utilities.ScanWin.Common.Model;




namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public partial class Reports : IReports
    {
        private readonly IDataStore _datastore;
        private readonly ILogger _logger;
        private readonly IOptions _options;

        private const string DATAORIGIN = "WELVAVEX ScanWin";

        #region Initialization Functions
        /// <summary>
        /// Takes the shared logger, options and data store instances rather than creating its own,
        /// so every Reports object reads the same computer list and settings.
        /// </summary>
        public Reports()
        {
            _logger = Serilogger.Instance;
            _options = Options.Instance;
            _datastore = DataStore.Instance;
        }
        #endregion

        #region Excel Report Functions
        /// <summary>
        /// Writes every enabled report using baseFileName as a common prefix, for example
        /// "C:\out\scan" gives "C:\out\scan-Report-Hardware.xlsx".
        /// </summary>
        public void SaveReports(string baseFileName)
        {
            // The same list object is handed to each report call below; the report methods shown
            // only read from it.
            List<Computer> computers = _datastore.Computers;
            // The setting is negated so AddDays moves backwards, for example a setting of 90 gives
            // -90 and a cutoff 90 days before the current UTC time.
            int dayOffset = _options.AppSetting_ExportLastSeenDays * -1;
            DateTime dateMinus = DateTime.UtcNow.AddDays(dayOffset);

            // A null or empty list ends the method after logging an error, so no report files are
            // written at all.
            if (computers == null || !computers.Any())
            {
                _logger.LogMessage(LogTo.UI, MessageLevel.Error, "WMI_Inventory", "No data to save...");
                return;
            }

            if (_options.InventoryRequested)
            {
                // Counts only computers whose ErrorOccurred flag is false, and records the count
                // only when an inventory run was requested.
                _logger.LogStatistic("Computers Successfully Inventoried", computers.Count(w => !w.ErrorOccurred).ToString());
            }

            bool hardware_LD_EsiData = true;
            bool hardware_LD_HardwareData = true;
            bool hardware_Report = true;
            bool hardware_Disks = true;
            bool hardware_EnvVars = true;
            bool hardware_FlexLm = true;
            bool hardware_SqlInstances = true;
            bool hardware_ExchangeInstances = true;
            bool hardware_RunningProcesses = true;
            bool hardware_NetworkAdapters = true;
            bool hardware_Files = true;
            bool hardware_AntivirusProducts = true;
            bool hardware_Siemens = false;
            bool hardware_SoftwareLog = true;
            bool hardware_AutodeskScoutReport = false;
            bool hardware_LicenseBorrowing = true;
            bool hardware_LD_SoftwareLastUsed = false;
            bool hardware_SoftwareInstalls = true;
            bool hardware_ScanStatus = false;
            bool hardware_PublisherSerialsAndSoftware = false;
            bool hardware_Windows11Readiness = false;

            // These assignments override the initial values above, so the flags as they stand
            // after this block decide which reports run. With them, the Autodesk scout report call
            // is the only one made, and the SQL instance, hardware and software install reports in
            // this file are skipped.
            hardware_Files = false;
            hardware_AutodeskScoutReport = true;
            hardware_AntivirusProducts = false;
            hardware_LD_SoftwareLastUsed = false;
            hardware_FlexLm = false;
            hardware_EnvVars = false;
            hardware_ExchangeInstances = false;
            hardware_Report = false;
            hardware_LD_EsiData = false;
            hardware_LD_HardwareData = false;
            hardware_ScanStatus = false;
            hardware_RunningProcesses = false;
            hardware_Disks = false;
            hardware_NetworkAdapters = false;
            hardware_Siemens = false;
            hardware_LicenseBorrowing = false;
            hardware_PublisherSerialsAndSoftware = false;
            hardware_SoftwareLog = false;
            hardware_SoftwareInstalls = false;
            hardware_SqlInstances = false;
            hardware_Windows11Readiness = false;
            // Each report is independent and catches its own exceptions, so their order here only
            // affects the order in which files are written and messages are logged.
            if (hardware_SqlInstances) { Report_SqlInstances(baseFileName, computers); }
            if (hardware_Report) { Report_Hardware(baseFileName, computers, dateMinus); }
            if (hardware_SoftwareInstalls) { Report_SoftwareInstalls(baseFileName, computers); }
            if (hardware_LD_EsiData) { Report_LD_EsiData(baseFileName, computers, dateMinus); }
            if (hardware_LD_HardwareData) { Report_LD_HardwareData(baseFileName, computers, dateMinus); }
            if (hardware_ScanStatus) { Report_ScanStatus(baseFileName, computers, dateMinus); }
            if (hardware_ExchangeInstances) { Report_ExchangeInstances(baseFileName, computers); }
            if (hardware_Files) { Report_Files(baseFileName, computers); }
            if (hardware_PublisherSerialsAndSoftware) { Report_PublisherSerialsAndSoftware(baseFileName, computers, dateMinus); }
            if (hardware_SoftwareLog) { Report_SoftwareLog(baseFileName, computers); }
            if (hardware_AutodeskScoutReport) { Report_AutodeskScoutReport(baseFileName, computers, dateMinus); }
            if (hardware_LD_SoftwareLastUsed) { Report_LD_SoftwareLastUsed(baseFileName, computers, dateMinus); }
            if (hardware_AntivirusProducts) { Report_AntiVirusProducts(baseFileName, computers); }
            if (hardware_FlexLm) { Report_FlexLmLicenses(baseFileName, computers); }
            if (hardware_EnvVars) { Report_EnvironmentVariables(baseFileName, computers); }
            if (hardware_RunningProcesses) { Report_RunningProcesses(baseFileName, computers); }
            if (hardware_Disks) { Report_Disks(baseFileName, computers); }
            if (hardware_NetworkAdapters) { Report_NetworkAdapters(baseFileName, computers); }
            if (hardware_Siemens) { Report_Siemens(baseFileName, computers); }
            if (hardware_LicenseBorrowing) { Report_LicenseBorrowing(baseFileName, computers); }
            if (hardware_Windows11Readiness) { Report_Windows11Readiness(baseFileName, computers); }
        }

        /// <summary>
        /// SQL Instances Report
        /// </summary>
        private void Report_SqlInstances(string baseFileName, List<Computer> _computers)
        {
            // Any exception raised while the query runs or the workbook is written is caught
            // below, logged with its message, and not rethrown.
            try
            {
                string fileName = baseFileName + "-Report-SqlInstances.xlsx";
                _logger.LogMessage(LogTo.UI, MessageLevel.Information, "WMI_Inventory", "Saving Report: " + fileName);

                // Sorts computers by name, then lists each computer's SQL instances by product
                // name; a computer with no instances adds no rows. The vendor column is always the
                // literal "Microsoft".
                var query = from c in _computers
                            orderby c.Name
                            from s in c.SqlInstances.OrderBy(o => o.ProductNameFromVersion)
                            select new { c.DiscoveryName, c.Name, s.InstanceName, ProductVendor = "Microsoft", s.ProductNameFromVersion, s.Edition, s.Version, s.ServicePack, s.IsClustered, s.LanguageCode, s.InstallPath, s.DataPath, c.Hardware.LastSeenDate, c.LastSuccessfulScan, c.HasRecentSuccessfulScan };

                // The query is deferred, so Any and the ToList below each run it again over the
                // computer list.
                if (query.Any())
                {
                    var fil = new ExcelHelper(fileName, "ScanWin", "SQL Instances Report", "Microsoft SQL Server Instances");
                    fil.CreateSheet("SQL Instances", "Microsoft SQL Server Instances Report", query.ToList(), new SheetOptions());
                    fil.Save();
                }
                else
                {
                    _logger.LogMessage(LogTo.UI, MessageLevel.Warning, "WMI_Inventory", "No Data: " + fileName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.UI, MessageLevel.Error, "WMI_Inventory", "Error saving SQL Instance report: " + ex.Message);
            }
        }
        /// <summary>
        /// Hardware Report
        /// </summary>
        private void Report_Hardware(string baseFileName, List<Computer> _computers, DateTime dateMinus90)
        {
            try
            {
                string fileName = baseFileName + "-Report-Hardware.xlsx";
                _logger.LogMessage(LogTo.UI, MessageLevel.Information, "WMI_Inventory", "Saving Report: " + fileName);

                // Produces exactly one row per computer, and missing discovery or computer names
                // become "Unknown". Hardware and ActiveDirectory are read directly, while CpuInfo,
                // SystemInfo and Tpm use null-conditional access, so a missing one gives empty
                // columns instead of an exception. The result is materialised with ToList because
                // the merge loop below searches and appends to it.
                var query = (from c in _computers
                            select new HardwareReportItem
                            {
                                Discovery_Name = c.DiscoveryName ?? "Unknown",
                                Computer_Name = c.Name ?? "Unknown",
                                Domain = c.Hardware.Domain,
                                Operating_System = c.Hardware.OperatingSystem,
                                Service_Pack = c.Hardware.ServicePack,
                                Make = c.Hardware.Make,
                                Model = c.Hardware.Model,
                                Class = c.Hardware.Class,
                                Is_Virtual = c.Hardware.IsVirtual,
                                Is_Virtual_String = c.Hardware.IsVirtualString,
                                IP_Address = c.Hardware.IpAddress,
                                CPU_Name = c.Hardware.CpuName,
                                CPU_Count = c.Hardware.CpuCount,
                                CPU_Cores = c.Hardware.CpuCores,
                                Core_Threads = c.Hardware.CoreThreads,
                                CPU_Logical = c.Hardware.CpuLogical,
                                Multi_Threading = c.Hardware.MultiThreading,
                                CPU_Speed = c.Hardware.CpuSpeed,
                                BIOS_Date = c.Hardware.BiosDate,
                                Boot_Time = c.Hardware.BootTime,
                                Windows_Install_Date = c.Hardware.WindowsInstallDate,
                                First_Install_Date = c.Hardware.OriginalWindowsInstallDate,
                                Battery = c.Hardware.Battery,
                                Last_Seen_Date = c.Hardware.LastSeenDate,
                                RAM_In_Bytes = c.Hardware.RamInBytes,
                                Serial_Number = c.Hardware.SerialNumber,
                                User = c.Hardware.User,
                                Virtualisation_Type = c.Hardware.VirtualisationType,
                                HyperV_Enabled = c.Hardware.HyperVEnabled,
                                Last_Contact_Date = c.ScanStart,
                                LCID = c.Hardware.Lcid,
                                LCID_Code = c.Hardware.LcidCode,
                                LCID_Name = c.Hardware.LcidName,
                                Time_Zone = c.Hardware.TimeZone,
                                Last_Successful_Scan = c.LastSuccessfulScan,
                                Has_Recent_Successful_Scan = c.HasRecentSuccessfulScan,
                                Seen_Within_LSD = c.LastSuccessfulScan > dateMinus90,
                                Error_Occurred = c.ErrorOccurred,
                                Error_Message = c.ErrorMessage,
                                Scanner_Version = c.ScannerVersion,
                                MS_Shared_Computer_Licensing = c.Hardware.MsSCL,

                                CPU_Description = c.Hardware.CpuInfo?.Description,
                                CPU_Address_Width = c.Hardware.CpuInfo?.AddressWidth,
                                CPU_Architecture = c.Hardware.CpuInfo?.Architecture,
                                CPU_Family = c.Hardware.CpuInfo?.Family,
                                CPU_Model = c.Hardware.CpuInfo?.Model,
                                CPU_Stepping = c.Hardware.CpuInfo?.Stepping,
                                CPU_Platform_Specific = c.Hardware.CpuInfo?.PlatformSpecfic,

                                UEFI = c.Hardware.SystemInfo?.UEFI,
                                UEFI_Boot = c.Hardware.SystemInfo?.UEFIBoot,
                                UEFI_Secure_Boot = c.Hardware.SystemInfo?.SecureBoot,
                                Has_TPM = c.Hardware.Tpm?.IsPresent,
                                TPM_Spec = c.Hardware.Tpm?.Spec,

                                AD_Created_Date = c.ActiveDirectory.CreatedDate,
                                AD_Description = c.ActiveDirectory.Description,
                                AD_Distinguished_Name = c.ActiveDirectory.DistinguishedName,
                                AD_IsEnabled = c.ActiveDirectory.IsEnabled,
                                AD_LastLogon = c.ActiveDirectory.LastLogonDate,
                                AD_Location = c.ActiveDirectory.Location,
                                AD_Query_Date = c.ActiveDirectory.QueryDate,

                                Is_Discovery_Only = c.IsDiscoverOnly,
                                Is_Active_Directory_Only = c.IsActiveDirectoryOnly,
                            }).ToList();

                // Adds one extra row per virtual machine on hosts whose HyperVEnabled equals true.
                // A vCPU count of zero or less becomes null rather than showing as 0. Last seen
                // date and Seen_Within_LSD come from the host's last successful scan, because the
                // guest row has no scan of its own.
                var hyperVGuests = from c in _computers
                             where c.Hardware.HyperVEnabled == true && c.VirtualMachines.Any()
                             from v in c.VirtualMachines
                             select new HardwareReportItem()
                             {
                                 Computer_Name = v.Name,
                                 Parent_Host = c.Name,
                                 CPU_Count = v.vCpuCount <= 0 ? null : (int?)v.vCpuCount,
                                 Is_Enabled = v.Enabled,
                                 Virtualisation_Type = "Microsoft",
                                 Is_Virtual = true,
                                 Is_Virtual_String = "Virtual",
                                 Windows_Install_Date = v.InstallDate,
                                 Last_Seen_Date = c.LastSuccessfulScan,
                                 Seen_Within_LSD = c.LastSuccessfulScan > dateMinus90,
                                 Is_Discovery_Only = true
                             };

                // Merges guests into the per-computer rows by name. For example, guest "vm01" on
                // host "HOST1" matches a scanned row named "VM01" and sets its Parent_Host to
                // "HOST1".
                foreach (var guest in hyperVGuests)
                {
                    // The match uses a case-insensitive invariant comparison and a linear Find, so
                    // the work grows with guests times rows. Guests appended earlier in this loop
                    // are also in the list, so a later guest with the same name merges into that
                    // appended row.
                    var windows = query.Find(w => w.Computer_Name.Equals(guest.Computer_Name, StringComparison.InvariantCultureIgnoreCase));
                    if (windows != null)
                    {
                        // On a match, host and virtualisation fields always come from the guest,
                        // while the scanned row keeps its own install date and CPU count unless
                        // they are null.
                        windows.Parent_Host = guest.Parent_Host;
                        windows.Is_Enabled = guest.Is_Enabled;
                        windows.Is_Virtual = guest.Is_Virtual;
                        windows.Is_Virtual_String = guest.Is_Virtual_String;
                        windows.Virtualisation_Type = guest.Virtualisation_Type;
                        if (!windows.Windows_Install_Date.HasValue) { windows.Windows_Install_Date = guest.Windows_Install_Date; }
                        if (!windows.CPU_Count.HasValue) { windows.CPU_Count = guest.CPU_Count; }
                    }
                    else
                    {
                        // A guest with no scanned row is added as a discovery-only row with only
                        // the guest fields set.
                        query.Add(guest);
                    }
                }

                // Any scanned computer produces a row, so this check is true whenever the input
                // list is non-empty.
                if (query.Any())
                {
                    ExcelHelper fil = new ExcelHelper(fileName, "ScanWin", "Hardware Report", "Computer Hardware Report");
                    fil.CreateSheet("Hardware", "Computer Hardware Report", query, new SheetOptions());
                    fil.Save();
                }
                else
                {
                    _logger.LogMessage(LogTo.UI, MessageLevel.Warning, "WMI_Inventory", "No Data: " + fileName);
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.UI, MessageLevel.Error, "WMI_Inventory", "Error saving Hardware report: " + ex.Message);
            }
        }

        /// <summary>
        /// SoftwareInstalls Report - For Entities (Analytics)
        /// </summary>
        private void Report_SoftwareInstalls(string baseFileName, List<Computer> _computers)
        {
            try
            {
                // The name ends in .xlsx but may be changed to .csv below when the row count is
                // too large.
                string fileName = baseFileName + "-Report-SoftwareInstalls.xlsx";
                _logger.LogMessage(LogTo.UI, MessageLevel.Information, "WMI_Inventory", "Saving Report: " + fileName);

                // Produces one row per installed product, with computers sorted by name and each
                // computer's products sorted by publisher, then product.
                var query = from c in _computers
                            orderby c.Name
                            from s in c.SoftwareInstalls.OrderBy(o => o.Publisher).ThenBy(o => o.Product)
                            select new { c.DiscoveryName, c.Name, s.Publisher, s.Product, s.Version, s.InstallDate, s.InstallPath, c.Hardware.LastSeenDate, LastSuccessfulScan = c.LastSuccessfulScan, c.HasRecentSuccessfulScan };

                if (query.Any())
                {
                    // Count runs the deferred query again, as do the Count, Any and ToList calls
                    // around it, so the sort and projection are repeated each time.
                    if (_options.InventoryRequested) { _logger.LogStatistic("ESI Items Inventoried", $"{query.Count()}"); }

                    // At 1048574 rows or more, the rows are exported as CSV instead of a workbook.
                    if (query.Count() >= 1048574)
                    {
                        // Only the extension changes, for example
                        // "scan-Report-SoftwareInstalls.xlsx" becomes
                        // "scan-Report-SoftwareInstalls.csv".
                        fileName = Path.ChangeExtension(fileName, "csv");
                        // The CSV path does not apply the sheet title or options used for the
                        // workbook.
                        FileHelpers.ExportAsCSV(fileName, query);
                    }
                    else
                    {
                        // Below the row threshold, the rows are written as a single sheet in a
                        // normal workbook.
                        ExcelHelper fil = new ExcelHelper(fileName, "ScanWin", "Software Installs Report", "Per-Computer Software Installs");
                        fil.CreateSheet("Software Installs", "Per-Computer Software Installs Report", query.ToList(), new SheetOptions());

                        fil.Save();
                    }
                }
                else
                {
                    _logger.LogMessage(LogTo.UI, MessageLevel.Warning, "WMI_Inventory", "No Data: " + fileName);
                }
            }
            catch (Exception ex)
            {
                // The logged text says "Software report" even though the file is the software
                // installs report, so search for that wording when tracing this failure.
                _logger.LogMessage(LogTo.UI, MessageLevel.Error, "WMI_Inventory", "Error saving Software report: " + ex.Message);
            }
        }
        #endregion
    }
}
