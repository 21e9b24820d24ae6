/*
 * Hardware, operating system and locale details of one computer. Most values are nullable, so an
 * unknown value stays apart from zero or false. Disks and NetworkAdapters start as empty lists,
 * while CpuInfo, SystemInfo and Tpm are null until set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Utilities.ScanWin.Common.Model
{
    public class Hardware
    {
        /// <summary>
        /// The data store tests show this taken from an AD device's DnsDomain.
        /// </summary>
        public string Domain { get; set; }
        public string OperatingSystem { get; set; }
        public string OsVersion { get; set; }
        public string ServicePack { get; set; }
        /// <summary>
        /// For a device from Active Directory, the data store tests show this set to its
        /// LastLogonDate.
        /// </summary>
        public DateTime? LastSeenDate { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public string Class { get; set; }
        public bool? IsVirtual { get; set; }
        public string IsVirtualString { get; set; }
        public string IpAddress { get; set; }
        public string CpuName { get; set; }
        public int? CpuCount { get; set; }
        public int? CpuCores { get; set; }
        public int? CoreThreads { get; set; }
        public int? CpuLogical { get; set; }
        public bool? MultiThreading { get; set; }
        public int? CpuSpeed { get; set; }
        public DateTime? BiosDate { get; set; }
        public DateTime? BootTime { get; set; }
        public DateTime? WindowsInstallDate { get; set; }
        public DateTime? OriginalWindowsInstallDate { get; set; }
        public string Battery { get; set; }
        /// <summary>
        /// A long, since byte counts pass int's limit: 8 GiB is 8,589,934,592, above 2,147,483,647.
        /// </summary>
        public long? RamInBytes { get; set; }
        public string SerialNumber { get; set; }
        public string User { get; set; }
        public string VirtualisationType { get; set; }
        public bool? HyperVEnabled { get; set; }
        public string Lcid { get; set; }
        public string LcidCode { get; set; }
        public string LcidName { get; set; }
        public string TimeZone { get; set; }
        public bool? MsSCL { get; set; }
        public CpuInfo CpuInfo { get; set; }
        public SystemInfo SystemInfo { get; set; }
        public Tpm Tpm { get; set; }
        public string SystemSku { get; set; }
        public List<Disk> Disks { get; set; } = new List<Disk>();
        public List<NetworkAdapter> NetworkAdapters { get; set; } = new List<NetworkAdapter>();
    }
}
