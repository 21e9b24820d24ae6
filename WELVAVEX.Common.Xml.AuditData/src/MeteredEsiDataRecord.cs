using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Metered ESI audit record
    //     
    public class MeteredEsiDataRecord : IMeteredEsiDataRecord, IMeteredDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        public string DeviceName { get; set; }

        //
        // Summary:
        //     Gets or sets the publisher name of the product
        public string Manufacturer { get; set; }

        //
        // Summary:
        //     Gets or sets the product's name
        public string Product { get; set; }

        //
        // Summary:
        //     Gets or sets the product's version
        public string ProductVersion { get; set; }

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
        /// An ESI usage record needs DeviceName, Manufacturer, Product, ProductVersion, PeriodEnd
        /// and LastUsageDate. PeriodStart, FirstUsageDate, UsageCount, UsageTime and LastUserName
        /// are optional. No check is made that the dates fall in order or that the counts are not
        /// negative.
        /// </summary>
        public bool IsValid()
        {
            // The first four fields count as missing when null or empty, but a whitespace string
            // passes. The two dates count as missing only when they have no value.
            if (!(!string.IsNullOrEmpty(this.DeviceName) && !string.IsNullOrEmpty(this.Manufacturer) && !string.IsNullOrEmpty(this.Product) 
                        && !string.IsNullOrEmpty(this.ProductVersion) && this.PeriodEnd.HasValue))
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
