using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// Counts and version for a Unified Data Applications file. CreationTime is not nullable and
    /// reads as DateTime.MinValue when never set.
    /// </summary>
    public class UDApplicationsMetadata
    {
        //
        // Summary:
        //     Gets or sets the version of the Unified Data Applications file.
        public Version Version { get; set; }

        //
        // Summary:
        //     Gets or sets the creation time of the Unified Data Applications file.
        public DateTime CreationTime { get; set; }

        //
        // Summary:
        //     Gets or sets the total number of Evidence files.
        public int TotalFiles { get; set; }

        //
        // Summary:
        //     Gets or sets the total number of Evidence files that were not matched.
        public int UnmatchedFiles { get; set; }
    }
}
