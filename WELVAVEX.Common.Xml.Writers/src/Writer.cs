using WELVAVEX.Common.Xml.AuditData;
using System;
using System.Xml;

namespace WELVAVEX.Common.Xml.Writers
{
    /// <summary>
    /// An abstract base class for writing IAuditDataRecords.
    /// </summary>
    /// <typeparam name="T">Must extend IAuditDataRecord.</typeparam>
    public abstract class Writer<T> where T : IAuditDataRecord
    {
        /// <summary>
        /// Created by a subclass's Open; every other member assumes Open has already run.
        /// </summary>
        protected XmlTextWriter Xr;
        protected string Filename;
        protected bool RecordWritten;
        /// <summary>
        /// Sentinel values mark that no group has started yet; a real path equal to the sentinel
        /// text would be treated as no group.
        /// </summary>
        protected string PrevComputer = "@prevComputer";
        protected string PrevBu = "@prevBU";

        /// <summary>
        /// Opens a specified file for writing raw data to.
        /// </summary>
        /// <param name="filename">The file to write to.</param>
        /// <param name="installSource">InstallSource to be written to the root node. Leave null if this is not required.</param>
        public abstract void Open(string filename, string installSource = null);

        /// <summary>
        /// Writes an IAuditDataRecord to the currently open file.
        /// </summary>
        /// <param name="t">The IAuditDataRecord to write.</param>
        public abstract void WriteRecord(T t);

        /// <summary>
        /// Closes the current file.
        /// </summary>
        public virtual void Close()
        {
            // Subclasses decide when RecordWritten becomes true; without it the document is left
            // unbalanced and an exception follows.
            if (!this.RecordWritten)
            {
                Xr.Flush();
                Xr.Close();
                throw new InvalidOperationException("No record(s) written to file.");
            }

            // Assumes three open levels, root plus two grouping elements; writers that nest
            // differently must override this.
            Xr.WriteEndElement();
            Xr.WriteEndElement();
            Xr.WriteEndElement();
            Xr.Flush();
            Xr.Close();
        }
    }
}
