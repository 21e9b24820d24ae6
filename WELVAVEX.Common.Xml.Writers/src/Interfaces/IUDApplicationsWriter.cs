using System;
using System.Collections.Generic;
using System.IO;
using WELVAVEX.Common.Xml.AuditData.UDApplications;

namespace WELVAVEX.Common.Xml.Writers.Interfaces
{
    /// <summary>
    /// Provides object-level methods for writing UDApplications to XML.
    /// </summary>
    public interface IUDApplicationsWriter : IDisposable
    {
        /// <summary>
        /// Opens a specified file for writing UD License records to.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        void Open(string filename);

        /// <summary>
        /// Opens an IO.Stream for writing UD License records to.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        void Open(Stream stream);

        /// <summary>
        /// Writes the records to the open file-stream.
        /// </summary>
        /// <param name="metadata">The applications metadata.</param>
        /// <param name="assetsAndUsers">The collection of assets and their consumers</param>
        void WriteRecords(UDApplicationsMetadata metadata, IEnumerable<AppConsumer> assetsAndUsers);
    }
}
