using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Metered Audit data record interface definition
    public interface IMeteredDataRecord : IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        string DeviceName { get; set; }

        //
        // Summary:
        //     Gets or sets the start of the reporting period for this installed product
        DateTime? PeriodStart { get; set; }

        //
        // Summary:
        //     Gets or sets the end of the reporting period for this usage data
        DateTime? PeriodEnd { get; set; }

        //
        // Summary:
        //     Gets or sets the first usage date for this usage data
        DateTime? FirstUsageDate { get; set; }

        //
        // Summary:
        //     Gets or sets the last usage date for this usage data
        DateTime? LastUsageDate { get; set; }

        //
        // Summary:
        //     Gets or sets the count of times that the file has been used between Firstusagedate
        //     To lastusagedate
        int? UsageCount { get; set; }

        //
        // Summary:
        //     Gets or sets the usage time in minutes for this product
        string UsageTime { get; set; }

        //
        // Summary:
        //     Gets or sets the last user name of this product
        string LastUserName { get; set; }
    }
}
