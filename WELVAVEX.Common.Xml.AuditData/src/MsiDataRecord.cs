using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Installed Product audit record
    //     
    public class MsiDataRecord : IMsiDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        public string ComputerName { get; set; }

        //
        // Summary:
        //     Gets or sets the publisher name of the product
        public string Publisher { get; set; }

        //
        // Summary:
        //     Gets or sets the product's name
        public string Product { get; set; }

        //
        // Summary:
        //     Gets or sets the product's version
        public string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the description of the product file
        public string Description { get; set; }

        //
        // Summary:
        //     Gets or sets the metric of how this product was installed
        public string Metric { get; set; }

        //
        // Summary:
        //     Gets or sets the quantity of the deployments
        public int? Quantity { get; set; }

        //
        // Summary:
        //     Gets or sets the type of this product source
        public string Type { get; set; }

        //
        // Summary:
        //     Gets or sets the instance of this application
        //     Where single software is installed can have multiple instances
        public string ApplicationInstance { get; set; }

        //
        // Summary:
        //     Gets or sets the AD container that this computer object resides within.
        public string BusinessUnitPath { get; set; }

        //
        // Summary:
        //     Gets or sets the date this product was installed
        public DateTime? InstallDate { get; set; }

        //
        // Summary:
        //     Gets or sets the tags related to this product source
        public List<string> Tags { get; set; }

        /// <summary>
        /// An installed-product record needs only ComputerName and Product. Publisher, Version,
        /// Quantity, InstallDate and Tags may all be missing, so Tags can be null and callers
        /// should not enumerate it without checking.
        /// </summary>
        public bool IsValid()
        {
            // Whitespace-only strings pass this check, because only null and empty are rejected.
            return !string.IsNullOrEmpty(this.ComputerName) && !string.IsNullOrEmpty(this.Product);
        }
    }
}
