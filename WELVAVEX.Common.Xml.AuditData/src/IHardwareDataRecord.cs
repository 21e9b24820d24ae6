using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Computer audit record interface definition
    public interface IHardwareDataRecord : IAuditDataRecord
    {        

        //
        // Summary:
        //     Gets or sets the domain on which the computer is registered
        string DomainName { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        string DeviceName { get; set; }

        //
        // Summary:
        //     Gets or sets the operating system installed on this device
        string OperatingSystem { get; set; }

        //
        // Summary:
        //     Gets or sets the device type of this computer e.g. Laptop, Desktop, Server
        string DeviceType { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the service pack installed at the time of audit
        string ServicePack { get; set; }

        //
        // Summary:
        //     Gets or sets the server ip address(es) supporting this computer
        string IPAddress { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the computer is virtual or physical
        string PhysicalOrVirtual { get; set; }

        //
        // Summary:
        //     Gets or sets the manufacturer of this computer
        string Make { get; set; }

        //
        // Summary:
        //     Gets or sets the model of this computer
        string Model { get; set; }

        //
        // Summary:
        //     Gets or sets the serial number of this computer
        string SerialNumber { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the cpu this computer has.
        string CPUName { get; set; }

        //
        // Summary:
        //     Gets or sets the number of physical CPUs on this computer
        int? NumberPhysicalCPUs { get; set; }

        //
        // Summary:
        //     Gets or sets the number of Logical CPUs on this computer
        int? NumberLogicalCPUs { get; set; }

        //
        // Summary:
        //     Gets or sets the total of RAM (GB) that was installed on this computer
        long? RAM { get; set; }

        //
        // Summary:
        //     Gets or sets the username of the last person to log on the device
        string LastLoggedOnUser { get; set; }

        //
        // Summary:
        //     Gets or sets the date of the last time this device was seen
        DateTime? LastSeenDate { get; set; }

        //
        // Summary:
        //     Gets or sets the environment installed on this computer e.g. Prod, UAT
        string Environment { get; set; }

        //
        // Summary:
        //     Gets or sets the Physical computer hosting this virtual one
        string PhysicalHost { get; set; }

        //
        // Summary:
        //     Gets or sets the Country this computer is running in
        string CountryOfUse { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the computer is OS Mobile
        bool? OSMobility { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the is acting as a Terminal Server
        bool? TerminalServer { get; set; }

        //
        // Summary:
        //     Gets or sets the platform of this computer e.g. x64, x86
        string Platform { get; set; }

        //
        // Summary:
        //     Gets or sets the clock speed in MHz of the cpu installed
        string CPUSpeedInMHz { get; set; }

        //
        // Summary:
        //     Gets or sets the number of physical cpu cores on the physical server
        int? CPUCores { get; set; }

        //
        // Summary:
        //     Gets or sets the number of logical threads per CPU core on the physcal server
        int? CPUThreads { get; set; }

        //
        // Summary:
        //     Gets or sets the production date of the BIOS on the server
        DateTime? BIOSDate { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec1 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec2 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec3 { get; set; }

        //
        // Summary:
        //     Gets or sets a user intput field for collected asset information.
        string UserSpec4 { get; set; }

        //
        // Summary:
        //     Gets or sets the IBM PVU value based on the CPU, Core &amp; Thread count of
        //     the computer.
        string IBMPVU { get; set; }

        //
        // Summary:
        //     Gets or sets the virtualisation type of the computer
        string VirtualisationType { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether the cpu has multiple threading enabled
        bool? MultiThreadingEnabled { get; set; }

        //
        // Summary:
        //     Gets or sets the primary user of this computer (found in the HKLM registry)
        string PrimaryUser { get; set; }

        //
        // Summary:
        //     Gets or sets the Location of the asset
        string AssetLocation { get; set; }

        //
        // Summary:
        //     Gets or sets the description of the device
        string Description { get; set; }

        //
        // Summary:
        //     Gets or sets the ship date of the device
        DateTime? ShipDate { get; set; }

        //
        // Summary:
        //     Gets or sets the warranty start date of this device
        DateTime? WarrantyStartDate { get; set; }

        //
        // Summary:
        //     Gets or sets the warranty end date of this device
        DateTime? WarrantyEndDate { get; set; }
    }
}
