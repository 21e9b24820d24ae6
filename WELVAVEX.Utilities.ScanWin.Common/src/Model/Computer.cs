/*
 * Holds everything the data store keeps about one computer and derives status flags from that
 * data. Every list and nested object starts non-null, so the list Has flags only ask whether the
 * list has items. The scan outcome drives the rest: LastSuccessfulScan sets HasSuccessfulScan,
 * which together with NameFromWMI decides IsDiscoverOnly, which together with the Active Directory
 * query date decides IsActiveDirectoryOnly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    /// <summary>
    /// A scanned or discovered computer as the data store keeps it. The Has and Is flags are read
    /// from the data they name.
    /// </summary>
    public class Computer
    {
        public string DiscoveryName { get; set; }
        /// <summary>
        /// The name the scan gave, else the name discovery gave.
        /// </summary>
        public string Name => !string.IsNullOrEmpty(NameFromWMI) ? NameFromWMI : DiscoveryName;
        /// <summary>
        /// When this is null or empty, Name falls back to DiscoveryName, and only then can
        /// IsDiscoverOnly be true.
        /// </summary>
        public string NameFromWMI { get; set; }
        public string ConnectedIpAddress { get; set; }
        public DiscoverySourceType DiscoverySource { get; set; }
        public Hardware Hardware { get; set; } = new Hardware();
        public ActiveDirectoryInfo ActiveDirectory { get; set; } = new ActiveDirectoryInfo();
        public bool ErrorOccurred { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime ScanStart { get; set; }
        public DateTime ScanFinish { get; set; }
        public DateTime? LastSuccessfulScan { get; set; }
        public ExchangeInstance ExchangeInstance { get; set; } = new ExchangeInstance();
        public List<SqlInstance> SqlInstances { get; set; } = new List<SqlInstance>();
        /// <summary>
        /// A null LastSuccessfulScan makes the lifted comparison false. With ExportLastSeenDays at
        /// 30, a scan 29 days ago counts and one 31 days ago does not; since the comparison is with
        /// UtcNow, LastSuccessfulScan is read as UTC.
        /// </summary>
        public bool HasRecentSuccessfulScan => LastSuccessfulScan > DateTime.UtcNow.AddDays(-Options.Instance.AppSetting_ExportLastSeenDays);
        public List<SoftwareInstall> SoftwareInstalls { get; set; } = new List<SoftwareInstall>();
        /// <summary>
        /// True only for a computer with no successful scan and no WMI name whose Active Directory
        /// query date is set.
        /// </summary>
        public bool IsActiveDirectoryOnly => IsDiscoverOnly && ActiveDirectory.QueryDate.HasValue;
        public bool IsDiscoverOnly => !HasSuccessfulScan && string.IsNullOrEmpty(NameFromWMI);
        public bool HasSerialNumbers => SerialNumbers.Any();
        public List<SerialNumber> SerialNumbers { get; set; } = new List<SerialNumber>();
        public bool HasSuccessfulScan => LastSuccessfulScan.HasValue;
        public List<VirtualMachine> VirtualMachines { get; set; } = new List<VirtualMachine>();
        public bool HasSoftwareInstall => SoftwareInstalls.Any();
        public bool HasSqlInstance => SqlInstances.Any();
        /// <summary>
        /// Reads ScanDate rather than a list, because ExchangeInstance starts as an object even
        /// when nothing was found.
        /// </summary>
        public bool HasExchangeInstance => ExchangeInstance.ScanDate.HasValue;
        public bool HasSoftwareLogs => SoftwareLogs.Any();
        public bool HasAntiVirusProducts => AntiVirusProducts.Any();
        public bool HasEnvironmentVariables => EnvironmentVariables.Any();
        public bool HasSoftwareLastUsed => SoftwareLastUsed.Any();
        public bool HasErrors => Errors.Any();
        public bool HasFiles => Files.Any();
        public bool HasRunningProcesses => RunningProcesses.Any();
        public bool HasRegistryKeys => RegistryKeys.Any();
        public List<ScanError> Errors { get; set; } = new List<ScanError>();
        public List<FileInformation> Files { get; set; } = new List<FileInformation>();
        public string ScannerVersion { get; set; }
        public List<SoftwareLastUsed> SoftwareLastUsed { get; set; } = new List<SoftwareLastUsed>();
        public List<AntiVirusProduct> AntiVirusProducts { get; set; } = new List<AntiVirusProduct>();
        /// <summary>
        /// The null-conditional lifts the comparison, so a null OperatingSystem gives false;
        /// "Server" matches in any case.
        /// </summary>
        public bool IsServer => Hardware.OperatingSystem?.IndexOf("Server", StringComparison.OrdinalIgnoreCase) >= 0;
        public List<FlexLmLicenseServer> FlexLmLicenseServers { get; set; } = new List<FlexLmLicenseServer>();
        public List<EnvironmentVariable> EnvironmentVariables { get; set; } = new List<EnvironmentVariable>();
        public List<RunningProcess> RunningProcesses { get; set; } = new List<RunningProcess>();
        public List<SoftwareLog> SoftwareLogs { get; set; } = new List<SoftwareLog>();
        public List<RegistryKeyItem> RegistryKeys { get; set; } = new List<RegistryKeyItem>();
        public AutodeskSuite AutodeskSuite { get; set; } = new AutodeskSuite();
        public List<Subscription> Subscriptions { get; set; } = new List<Subscription>();
        public LicenceServer LicenceServer { get; set; } = new LicenceServer();
        public List<AutodeskLicence> AutodeskLicences { get; set; } = new List<AutodeskLicence>();
        public List<AutodeskProcessHistoryItem> AutodeskProcessHistory { get; set; } = new List<AutodeskProcessHistoryItem>();
    }
}
