using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Installed Product audit data record
    public interface IMsiDataRecord : IAuditDataRecord
    {

        //
        // Summary:
        //     Gets or sets the name of the device (computer name)
        string ComputerName { get; set; }

        //
        // Summary:
        //     Gets or sets the publisher name of the product
        string Publisher { get; set; }

        //
        // Summary:
        //     Gets or sets the product's name
        string Product { get; set; }

        //
        // Summary:
        //     Gets or sets the product's version
        string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the description of the product file
        string Description { get; set; }

        //
        // Summary:
        //     Gets or sets the metric of how this product was installed
        string Metric { get; set; }

        //
        // Summary:
        //     Gets or sets the quantity of the deployments
        int? Quantity { get; set; }

        //
        // Summary:
        //     Gets or sets the type of this product source
        string Type { get; set; }

        //
        // Summary:
        //     Gets or sets the instance of this application
        //     Where single software is installed can have multiple instances
        string ApplicationInstance { get; set; }

        //
        // Summary:
        //     Gets or sets the date this product was installed
        DateTime? InstallDate { get; set; }

        //
        // Summary:
        //     Gets or sets the tags related to this product source
        List<string> Tags { get; set; }
    }
}
