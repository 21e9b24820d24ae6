using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.InstallSummary
{
    //
    // Summary:
    //     A wrapper object containing the contents of an individual Matched Applications
    //     file and some meta-data.
    public class InstallSummaryWrapper
    {
        //
        // Summary:
        //     Gets or sets the date the audit file was created.
        public DateTime? CreationTime { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the audit file.
        public string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the total number of computer elements in the file.
        public int TotalComputers { get; set; }

        //
        // Summary:
        //     Gets or sets the total number of files mapped to a product.
        public int TotalFiles { get; set; }

        //
        // Summary:
        //     Gets or sets the number of unmatched evidence files.
        public int UnmatchedFiles { get; set; }

        //
        // Summary:
        //     Gets or sets the number of unmatched computers.
        public int UnmappedComputers { get; set; }

        //
        // Summary:
        //     Gets or sets the total number of product elements 
        public int TotalProductDefinitions { get; set; }
    }
}
