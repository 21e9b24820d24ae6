using System;

namespace WELVAVEX.Common.Xml.AuditData.InstallSummary
{
    /// <summary>
    /// One product entry on a summary computer. It has no validity check, so any field may be null,
    /// including Guid and Quantity.
    /// </summary>
    public class InstallSummaryComputerProduct
    {
        //
        // Summary:
        //     Gets or sets the LDs Product GUID of this product
        public Guid? Guid { get; set; }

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
        //     Gets or sets the name of the manufacturer of this product
        public string ManufacturerName { get; set; }

        //
        // Summary:
        //     Gets or sets the metric reporting for this product
        public string Metric { get; set; }

        //
        // Summary:
        //     Gets or sets the status of the product
        public string Status { get; set; }

        //
        // Summary:
        //     Gets or sets the Product Install Type
        public string InstallType { get; set; }

        //
        // Summary:
        //     Gets or sets the Source of the Install
        public string Source { get; set; }

        //
        // Summary:
        //     Gets or sets the quantity of this product installed
        public int? Quantity { get; set; }

        //
        // Summary:
        //     Gets or sets the origin of this product
        public string Origin { get; set; }

        //
        // Summary:
        //     Gets or sets the installation date of this product
        public DateTime? InstallDate { get; set; }
    }
}
