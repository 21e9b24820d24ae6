using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// Shared shape for ESI and EXE evidence files. The derived types add no members and only tell
    /// the two lists apart.
    /// </summary>
    public class BaseEvidenceFile
    {
        //
        // Summary:
        //     Gets or sets the hash of the file.
        public string Hash { get; set; }

        //
        // Summary:
        //     Gets or sets the source information of this file.
        public IList<UDFileSource> Sources { get; set; }
    }
}
