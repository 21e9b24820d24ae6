using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.InstallSummary
{
    /// <summary>
    /// A product definition in an install summary. Guid and ManufacturerGuid are not nullable, so
    /// when no value is given they read as Guid.Empty instead of null.
    /// </summary>
    public class InstallSummaryProductDefinition
    {
        //
        // Summary:
        //     Gets or sets the LDs Product GUID of this product
        public Guid Guid { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the family of products that this product belongs to
        public string Family { get; set; }

        //
        // Summary:
        //     Gets or sets the name of this product
        public string Name { get; set; }

        //
        // Summary:
        //     Gets or sets the version of this product
        public string Version { get; set; }

        //
        // Summary:
        //     Gets or sets a value indicating whether this product is licensable
        public bool? IsLicensable { get; set; }

        //
        // Summary:
        //     Gets or sets the LDs manufacturer id of the manufacturer of this product
        public Guid ManufacturerGuid { get; set; }

        //
        // Summary:
        //     Gets or sets the name of the manufacturer of this product
        public string ManufacturerName { get; set; }
    }
}
