using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Metered ESI Audit data record interface definition
    public interface IMeteredEsiDataRecord : IMeteredDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the publisher name of this product
        string Manufacturer { get; set; }

        //
        // Summary:
        //     Gets or sets the product name of this product
        string Product { get; set; }

        //
        // Summary:
        //     Gets or sets the version of this product
        string ProductVersion { get; set; }
    }
}
