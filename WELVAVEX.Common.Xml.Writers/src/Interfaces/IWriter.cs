using System.IO;
using WELVAVEX.Common.Xml.AuditData;

namespace WELVAVEX.Common.Xml.Writers.Interfaces
{
    /// <summary>
    /// Defines a generic set of methods for writing IAuditDataRecord derived objects.
    /// </summary>
    /// <typeparam name="T">Must extend IAuditDataRecord.</typeparam>
    public interface IWriter<T> where T : IAuditDataRecord
    {
        /// <summary>
        /// Opens a specified file for writing raw data to.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        /// <param name="installSource">InstallSource to be written to the root node. Leave null if this is not required.</param>
        void Open(string filename, string installSource = null);

        /// <summary>
        /// Opens an IO.Stream for writing raw data to.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataOrigin">InstallSource to be written to the root node. Leave null if this is not required.</param>
        void Open(Stream stream, string dataOrigin = null);

        /// <summary>
        /// Writes an IAuditDataRecord to the currently open file.
        /// </summary>
        /// <param name="t">The IAuditDataRecord to write.</param>
        void WriteRecord(T t);

        /// <summary>
        /// Closes the current file.
        /// </summary>
        void Close();
    }
}
