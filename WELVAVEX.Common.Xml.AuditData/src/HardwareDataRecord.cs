using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     A record containing information about the computer
    //
    public class HardwareDataRecord : IHardwareDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the domain on which the computer is registered
        public string DomainName { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        public string DeviceName { get; set; }

        //
        // Summary:
        //     Gets or sets the operating system installed on this device
        public string OperatingSystem { get; set; }

        //
        // Summary:
        //     Gets or sets the device type of this computer e.g. Laptop, Desktop, Server
        public string DeviceType { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the service pack installed at the time of audit
        public string ServicePack { get; set; }

        //
        // Summary:
        //     Gets or sets the server ip address(es) supporting this computer
        public string IPAddress { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the computer is virtual or physical
        public string PhysicalOrVirtual { get; set; }

        //
        // Summary:
        //     Gets or sets the manufacturer of this computer
        public string Make { get; set; }

        //
        // Summary:
        //     Gets or sets the model of this computer
        public string Model { get; set; }

        //
        // Summary:
        //     Gets or sets the serial number of this computer
        public string SerialNumber { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the cpu this computer has.
        public string CPUName { get; set; }

        //
        // Summary:
        //     Gets or sets the number of physical CPUs on this computer
        public int? NumberPhysicalCPUs { get; set; }

        //
        // Summary:
        //     Gets or sets the number of Logical CPUs on this computer
        public int? NumberLogicalCPUs { get; set; }

        //
        // Summary:
        //     Gets or sets the total of RAM (GB) that was installed on this computer
        public long? RAM { get; set; }

        //
        // Summary:
        //     Gets or sets the username of the last person to log on the device
        public string LastLoggedOnUser { get; set; }

        //
        // Summary:
        //     Gets or sets the date of the last time this device was seen
        public DateTime? LastSeenDate { get; set; }

        //
        // Summary:
        //     Gets or sets the environment installed on this computer e.g. Prod, UAT
        public string Environment { get; set; }

        //
        // Summary:
        //     Gets or sets the Physical computer hosting this virtual one
        public string PhysicalHost { get; set; }

        //
        // Summary:
        //     Gets or sets the Country this computer is running in
        public string CountryOfUse { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the computer is OS Mobile
        public bool? OSMobility { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the is acting as a Terminal Server
        public bool? TerminalServer { get; set; }

        //
        // Summary:
        //     Gets or sets the platform of this computer e.g. x64, x86
        public string Platform { get; set; }

        //
        // Summary:
        //     Gets or sets the clock speed in MHz of the cpu installed
        public string CPUSpeedInMHz { get; set; }

        //
        // Summary:
        //     Gets or sets the number of physical cpu cores on the physical server
        public int? CPUCores { get; set; }

        //
        // Summary:
        //     Gets or sets the number of logical threads per CPU core on the physcal server
        public int? CPUThreads { get; set; }

        //
        // Summary:
        //     Gets or sets the production date of the BIOS on the server
        public DateTime? BIOSDate { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        public string UserSpec1 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        public string UserSpec2 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        public string UserSpec3 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        public string UserSpec4 { get; set; }

        //
        // Summary:
        //     Gets or sets the IBM PVU value based on the CPU, Core &amp; Thread count of
        //     the computer.
        public string IBMPVU { get; set; }

        //
        // Summary:
        //     Gets or sets the virtualisation type of the computer
        public string VirtualisationType { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the cpu has multiple threading enabled
        public bool? MultiThreadingEnabled { get; set; }

        //
        // Summary:
        //     Gets or sets the primary user of this computer (found in the HKLM registry)
        public string PrimaryUser { get; set; }

        //
        // Summary:
        //     Gets or sets the AD container in which the computer object resides
        public string BusinessUnitPath { get; set; }

        //
        // Summary:
        //     Gets or sets the Location of the asset
        public string AssetLocation { get; set; }

        //
        // Summary:
        //     Gets or sets the description of the device
        public string Description { get; set; }

        //
        // Summary:
        //     Gets or sets the ship date of the device
        public DateTime? ShipDate { get; set; }

        //
        // Summary:
        //     Gets or sets the warranty start date of this device
        public DateTime? WarrantyStartDate { get; set; }

        //
        // Summary:
        //     Gets or sets the warranty end date of this device
        public DateTime? WarrantyEndDate { get; set; }

        /// <summary>
        /// A hardware record is valid whenever DeviceName is set. Every other field, including
        /// DomainName, OperatingSystem and every count and date, may be null or empty and the
        /// record still passes.
        /// </summary>
        public bool IsValid()
        {
            // IsNullOrEmpty treats whitespace as filled in, so a DeviceName of " " passes this
            // check.
            return !string.IsNullOrEmpty(this.DeviceName);
        }
    }
}
