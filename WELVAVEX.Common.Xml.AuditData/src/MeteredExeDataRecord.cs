using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Metered EXE audit record
    //     
    public class MeteredExeDataRecord : IMeteredExeDataRecord, IMeteredDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        public string DeviceName { get; set; }

        //
        // Summary:
        //     Gets or sets the product file name
        public string FileName { get; set; }

        //
        // Summary:
        //     Gets or sets the product file size
        public string FileSize { get; set; }

        //
        // Summary:
        //     Gets or sets the product file's version
        public string FileVersion { get; set; }

        //
        // Summary:
        //     Gets or sets the start of the reporting period for this installed product
        public DateTime? PeriodStart { get; set; }

        //
        // Summary:
        //     Gets or sets the end of the reporting period for this usage data
        public DateTime? PeriodEnd { get; set; }

        //
        // Summary:
        //     Gets or sets the first usage date for this usage data
        public DateTime? FirstUsageDate { get; set; }

        //
        // Summary:
        //     Gets or sets the last usage date for this usage data
        public DateTime? LastUsageDate { get; set; }

        //
        // Summary:
        //     Gets or sets the count of times that the file has been used between Firstusagedate
        //     To lastusagedate
        public int? UsageCount { get; set; }

        //
        // Summary:
        //     Gets or sets the usage time in minutes for this product
        public string UsageTime { get; set; }

        //
        // Summary:
        //     Gets or sets the last user name of this product
        public string LastUserName { get; set; }

        //
        // Summary:
        //     Gets or sets the AD container that this computer object resides within.
        public string BusinessUnitPath { get; set; }

        /// <summary>
        /// An EXE usage record needs DeviceName, FileName, FileSize, FileVersion, PeriodEnd and
        /// LastUsageDate. FileSize is a string and is only checked for being present, so a value
        /// such as "abc" passes. No check is made that the dates fall in order.
        /// </summary>
        public bool IsValid()
        {
            // A string counts as missing when null or empty; a date counts as missing when it has
            // no value.
            if (!(!string.IsNullOrEmpty(this.DeviceName) && !string.IsNullOrEmpty(this.FileName)
                        && !string.IsNullOrEmpty(this.FileSize) && !string.IsNullOrEmpty(this.FileVersion)
                            && this.PeriodEnd.HasValue))
            {
                // One missing field is enough to reject the whole record.
                return false;
            }

            // Reached only when the other required fields are present, so this date decides the
            // final result.
            return this.LastUsageDate.HasValue;
        }

    }
}
