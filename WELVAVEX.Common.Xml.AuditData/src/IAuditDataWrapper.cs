using System;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Xml.AuditData
{
    /// <summary>
    /// Contract for audit file metadata. Every member is a string or a nullable date, so readers
    /// must allow for null in any field.
    /// </summary>
    public interface IAuditDataWrapper
    {
        /// <summary>
        /// The origin of the data, written as the InstallSource attribute of the file's root.
        /// </summary>
        string InstallSource { get; set; }

        //
        // Summary:
        //     Gets or sets the date the audit file was created.
        DateTime? CreationTime { get; set; }

        //
        // Summary:
        //     Gets or sets the version of the audit file.
        string Version { get; set; }

        //
        // Summary:
        //     Gets or sets the locally unique id of the data file.
        string DataID { get; set; }

        //
        // Summary:
        //     Gets or sets the type ordinal of the data file.
        string Type { get; set; }
    }
}
