using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData.UDApplications
{
    /// <summary>
    /// The evidence behind one product. ProductId is a plain Guid, so when it is never set it reads
    /// as Guid.Empty.
    /// </summary>
    public class UDApplication
    {
        //
        // Summary:
        //     Gets or sets the product guid of this application.
        public Guid ProductId { get; set; }

        //
        // Summary:
        //     Gets or sets the list of ESI files for this application.
        public IList<UDEsiFile> EsiFiles { get; set; }

        //
        // Summary:
        //     Gets or sets the list of exe files for this application.
        public IList<UDExeFile> ExeFiles { get; set; }
    }
}
