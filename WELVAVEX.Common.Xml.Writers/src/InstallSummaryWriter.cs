/*
 * Writes an install summary document: a FenmeDexInstallSummary root, an optional products
 * dictionary, and computers with their installed products grouped under ou elements. The class
 * keeps its own XmlWriter and previous OU path instead of using the shared writer base, so Open
 * must be called before WriteRecord or the dictionary methods. WriteRecord starts a new ou element
 * whenever the OU path differs from the previous record's, so records should arrive sorted by
 * path. Close ends the innermost open element, then flushes and closes the writer.
 */
using System;
using System.Globalization;
using System.Xml;
using WELVAVEX.Common.Xml.AuditData.InstallSummary;

namespace WELVAVEX.Common.Xml.Writers
{
    using Interfaces;

    public class InstallSummaryWriter : IInstallSummaryWriter
    {
        #region Fields

        /// <summary>
        /// Set by either Open overload; it stays null until then, which WriteRecord reports as an
        /// error.
        /// </summary>
        private XmlWriter writer;

        /// <summary>
        /// Sentinel meaning no ou element is open yet; after the first record it holds the current
        /// OU path.
        /// </summary>
        private string previousBu = "@prevBu";

        #endregion

        #region Public Methods and Operators

        public void Open(string filename)
        {
            this.writer = new XmlTextWriter(filename,System.Text.Encoding.UTF8){Formatting = Formatting.Indented};
            WriteHeader();
        }

        public void Open(System.IO.Stream stream)
        {
            this.writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };
            WriteHeader();
        }

        public void WriteRecord(InstallSummaryComputer installSummary)
        {
            // A null record is rejected with ArgumentException and a missing writer with
            // InvalidOperationException, before anything is written.
            if (installSummary == null)
            {
                throw new ArgumentException("InstallSummaryComputer cannot be null");
            }

            if (this.writer == null)
            {
                throw new InvalidOperationException("XmlWriter is null. Did you forget to call Open first?");
            }

            // The OU path is compared case-sensitively. For the first record only an ou is
            // started; after that the previous ou is ended first. No computer needs ending here
            // because WriteComputer closes its element before returning.
            if (installSummary.BusinessUnitPath != this.previousBu)
            {
                if (this.previousBu == "@prevBu")
                {
                    this.previousBu = installSummary.BusinessUnitPath;
                    this.writer.WriteStartElement("ou");
                    this.writer.WriteAttributeString("path", installSummary.BusinessUnitPath);
                }
                else
                {
                    this.previousBu = installSummary.BusinessUnitPath;
                    this.writer.WriteEndElement();
                    this.writer.WriteStartElement("ou");
                    this.writer.WriteAttributeString("path", installSummary.BusinessUnitPath);
                }
            }

            WriteComputer(installSummary);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The total and count attributes are written as the literal "0", and nothing in this class
        /// changes them afterwards.
        /// </summary>
        private void WriteHeader()
        {
            this.writer.WriteStartElement("FenmeDexInstallSummary");
            this.writer.WriteAttributeString("creationTime", DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            this.writer.WriteAttributeString("version", "5.3");
            this.writer.WriteAttributeString("totalComputers", "0");
            this.writer.WriteAttributeString("totalFiles", "0");
            this.writer.WriteAttributeString("unmatchedFiles", "0");
            this.writer.WriteAttributeString("unmappedComputers", "0");
            this.writer.WriteAttributeString("totalProductDefs", "0");
        }

        /// <summary>
        /// Starts a products element under whatever element is open at the time, so where the
        /// dictionary appears depends on whether it is written before or after WriteRecord;
        /// EndWritingProductDictionary has to come before any record, or later ou elements nest
        /// inside products.
        /// </summary>
        public void StartWritingProductDictionary()
        {
            this.writer.WriteStartElement("products");
        }

        public void EndWritingProductDictionary()
        {
            this.writer.WriteEndElement();
        }

        /// <summary>
        /// Writes every attribute of one product definition; the licensable flag becomes lower-case
        /// "true" or "false", and GUIDs use their default ToString form.
        /// </summary>
        public void WriteProductDictionaryItem(InstallSummaryProductDefinition product)
        {
            this.writer.WriteStartElement("product");
            this.writer.WriteAttributeString("guid", product.Guid.ToString());
            this.writer.WriteAttributeString("family", product.Family);
            this.writer.WriteAttributeString("name", product.Name);
            this.writer.WriteAttributeString("v", product.Version);
            this.writer.WriteAttributeString("l", product.IsLicensable.ToString().ToLower());
            this.writer.WriteAttributeString("manguid", product.ManufacturerGuid.ToString());
            this.writer.WriteAttributeString("manname", product.ManufacturerName);
            this.writer.WriteEndElement();
        }

        /// <summary>
        /// Adds each optional attribute whenever its value is not null, so an empty string still
        /// produces an empty attribute. Each installed product becomes a child product element, and
        /// the computer element is ended before returning.
        /// </summary>
        private void WriteComputer(InstallSummaryComputer installSummaryComputer)
        {
            this.writer.WriteStartElement("computer");
            this.writer.WriteAttributeString("name", installSummaryComputer.Name);

            if (installSummaryComputer.Environment != null)
            {
                this.writer.WriteAttributeString("env", installSummaryComputer.Environment);
            }

            if (installSummaryComputer.CountryOfUse != null)
            {
                this.writer.WriteAttributeString("cou", installSummaryComputer.CountryOfUse);
            }

            if (installSummaryComputer.Host != null)
            {
                this.writer.WriteAttributeString("host", installSummaryComputer.Host);
            }

            if (installSummaryComputer.DeviceType != null)
            {
                this.writer.WriteAttributeString("devtype", installSummaryComputer.DeviceType);
            }

            if (installSummaryComputer.ObjectType != null)
            {
                this.writer.WriteAttributeString("objtype", installSummaryComputer.ObjectType);
            }

            if (installSummaryComputer.Products != null)
            {
                foreach (InstallSummaryComputerProduct product in installSummaryComputer.Products)
                {
                    this.writer.WriteStartElement("product");

                    // Nullable values such as the GUID and quantity appear only when they have a
                    // value.
                    if (product.Guid.HasValue)
                    {
                        this.writer.WriteAttributeString("guid", product.Guid.ToString());
                    }

                    if (product.Name != null)
                    {
                        this.writer.WriteAttributeString("name", product.Name);
                    }

                    if (product.Version != null)
                    {
                        this.writer.WriteAttributeString("v", product.Version.ToString());
                    }

                    if (product.ManufacturerName != null)
                    {
                        this.writer.WriteAttributeString("manname", product.ManufacturerName);
                    }

                    if (product.Metric != null)
                    {
                        this.writer.WriteAttributeString("metric", product.Metric);
                    }

                    if (product.Status != null)
                    {
                        this.writer.WriteAttributeString("status", product.Status);
                    }

                    if (product.InstallType != null)
                    {
                        this.writer.WriteAttributeString("instype", product.InstallType);
                    }

                    if (product.Source != null)
                    {
                        this.writer.WriteAttributeString("source", product.Source);
                    }

                    if (product.Quantity.HasValue)
                    {
                        this.writer.WriteAttributeString("qty", product.Quantity.ToString());
                    }

                    if (product.Origin != null)
                    {
                        this.writer.WriteAttributeString("origin", product.Origin);
                    }

                    // The install date keeps only the calendar date in invariant year-month-day
                    // form.
                    if (product.InstallDate.HasValue)
                    {
                        this.writer.WriteAttributeString(
                            "installdt", product.InstallDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    }

                    this.writer.WriteEndElement();
                }
            }

            this.writer.WriteEndElement();
        }

        #endregion

        /// <summary>
        /// Ends the innermost open element, then flushes and closes the writer; call it once, after
        /// the last record.
        /// </summary>
        public void Close()
        {
            // Finalise the InstallSummary XML
            this.writer.WriteEndElement();
            this.writer.Flush();
            this.writer.Close();
        }
    }
}
