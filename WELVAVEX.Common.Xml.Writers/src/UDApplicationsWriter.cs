/*
 * Writes a UniversalDataApplications document in a single WriteRecords call: consumers, each with
 * its applications, each listing exe and esi evidence files and the sources that reported them.
 * Open picks a file or stream, WriteRecords writes the whole tree and flushes, and Dispose flushes
 * and closes the writer. Nothing is kept between calls except the writer itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using WELVAVEX.Common.Xml.AuditData.UDApplications;

namespace WELVAVEX.Common.Xml.Writers
{
    using Interfaces;

    public class UDApplicationsWriter : IUDApplicationsWriter, IDisposable
    {
        #region Fields

        private XmlWriter writer;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// The class has no separate Close, so disposing is what closes the file or stream;
        /// disposing before Open fails because the writer is still null.
        /// </summary>
        public void Dispose()
        {
            // Finalise the UDApplications XML
            this.writer.Flush();
            this.writer.Close();
        }
        public void Open(string filename)
        {
            this.writer = new XmlTextWriter(filename,System.Text.Encoding.UTF8){Formatting = Formatting.Indented};
        }

        /// <summary>
        /// Truncating discards earlier content, so a shorter document leaves no trailing bytes from
        /// a previous one; the stream must therefore support seeking and writing.
        /// </summary>
        public void Open(System.IO.Stream stream)
        {
            // truncate the stream before opening..
            stream.SetLength(0);

            this.writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };
        }

        /// <summary>
        /// The counts come from the metadata; the creation time is local time in round-trip format.
        /// </summary>
        public void WriteRecords(UDApplicationsMetadata metadata, IEnumerable<AppConsumer> assetsAndUsers)
        {
            this.writer.WriteStartElement("UniversalDataApplications");
            this.writer.WriteAttributeString("creationTime", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            this.writer.WriteAttributeString("version", "1.0");
            this.writer.WriteAttributeString("totalFiles", metadata.TotalFiles.ToString());
            this.writer.WriteAttributeString("unmatchedFiles", metadata.UnmatchedFiles.ToString());

            this.WriteElements(assetsAndUsers);

            this.writer.WriteEndElement();
            this.writer.Flush();
        }

        /// <summary>
        /// Applications must not be null for any consumer, whereas missing exe, esi and source
        /// lists are skipped. The writer is flushed after each consumer, so output reaches the file
        /// or stream as it goes.
        /// </summary>
        private void WriteElements(IEnumerable<AppConsumer> items)
        {
            foreach (AppConsumer appConsumer in items)
            {
                this.writer.WriteStartElement("consumer");
                this.writer.WriteAttributeString("name", appConsumer.Name);
                this.writer.WriteAttributeString("type", appConsumer.Type.ToString());

                foreach (UDApplication app in appConsumer.Applications)
                {
                    this.writer.WriteStartElement("application");
                    this.writer.WriteAttributeString("guid", app.ProductId.ToString());
                    if (app.ExeFiles != null)
                    {
                        foreach (UDExeFile exe in app.ExeFiles)
                        {
                            this.writer.WriteStartElement("exe");
                            this.writer.WriteAttributeString("hash", exe.Hash);
                            this.WriteSourcesElements(exe);

                            this.writer.WriteEndElement();
                        }
                    }

                    if (app.EsiFiles != null)
                    {
                        foreach (UDEsiFile esi in app.EsiFiles)
                        {
                            this.writer.WriteStartElement("esi");
                            this.writer.WriteAttributeString("hash", esi.Hash);
                            this.WriteSourcesElements(esi);

                            this.writer.WriteEndElement();
                        }
                    }

                    this.writer.WriteEndElement();
                }

                this.writer.Flush();
                this.writer.WriteEndElement();
            }

            this.writer.Flush();
        }

        /// <summary>
        /// Shared by exe and esi entries through their common base type. The metric is written only
        /// when non-empty, and the install date uses the full round-trip format instead of the
        /// date-only form used by the other writers.
        /// </summary>
        private void WriteSourcesElements(BaseEvidenceFile exe)
        {
            if (exe.Sources != null)
            {
                foreach (UDFileSource source in exe.Sources)
                {
                    this.writer.WriteStartElement("source");
                    this.writer.WriteAttributeString("name", source.DataOrigin);

                    if (!string.IsNullOrEmpty(source.Metric))
                    {
                        this.writer.WriteAttributeString("metric", source.Metric);
                    }

                    if (source.InstallDate.HasValue)
                    {
                        this.writer.WriteAttributeString("installdt", source.InstallDate.Value.ToString("o", CultureInfo.InvariantCulture));
                    }

                    if (source.Quantity.HasValue)
                    {
                        this.writer.WriteAttributeString("qty", source.Quantity.ToString());
                    }

                    this.writer.WriteEndElement();
                }
            }
        }

        #endregion
    }
}
