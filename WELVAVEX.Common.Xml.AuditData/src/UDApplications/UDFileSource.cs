using System;
using System.Linq;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// One place where an evidence file was seen. Quantity and InstallDate are nullable, so a
    /// missing value stays distinct from zero.
    /// </summary>
    public class UDFileSource
    {
        //
        // Summary:
        //     Gets or sets the computer name of the source of this file.
        public string DataOrigin { get; set; }

        //
        // Summary:
        //     Gets or sets the metric of the product folder file.
        public string Metric { get; set; }

        //
        // Summary:
        //     Gets or sets the quantity of product installed from the computer.
        public int? Quantity { get; set; }

        //
        // Summary:
        //     Gets or sets the install date of this product installed on the computer.
        public DateTime? InstallDate { get; set; }
    }
}
