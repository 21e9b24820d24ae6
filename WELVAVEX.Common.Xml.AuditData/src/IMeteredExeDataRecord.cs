using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    //
    // Summary:
    //     Metered EXE Audit data record
    public interface IMeteredExeDataRecord : IMeteredDataRecord, IAuditDataRecord
    {
        //
        // Summary:
        //     Gets or sets the product file name
        string FileName { get; set; }

        //
        // Summary:
        //     Gets or sets the product file size
        string FileSize { get; set; }

        //
        // Summary:
        //     Gets or sets the product file's version
        string FileVersion { get; set; }
    }
}
