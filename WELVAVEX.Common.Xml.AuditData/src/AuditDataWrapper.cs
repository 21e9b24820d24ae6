using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    /// <summary>
    /// Metadata about a single audit file, kept apart from the records it holds. Every member is
    /// settable, so nothing here stops a file from being described with blank or missing values.
    /// </summary>
    public class AuditDataWrapper : IAuditDataWrapper
    {
        /// <summary>
        /// The origin of the data, written as the InstallSource attribute of the file's root.
        /// </summary>
        public string InstallSource { get; set; }

        //
        // Summary:
        //     Gets or sets the date the audit file was created.
        public DateTime? CreationTime { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the audit file.
        public string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the locally unique id of the data file.
        public string DataID { get; set; }

        //
        // Summary:
        //     Gets or sets the type ordinal of the data file.
        public string Type { get; set; }
    }
}
