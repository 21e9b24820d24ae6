/*
 * Writes metered usage records as XML grouped by business unit and computer. Subclasses name the
 * usage element and document type and write the product details. Open creates the indented UTF-8
 * writer and the AuditDataHardware root. Each WriteRecord compares the record with the PrevBu and
 * PrevComputer kept from the last call to decide which OU and Computer elements to close and open.
 */
namespace WELVAVEX.Common.Xml.Writers
{
    using System;
    using System.Globalization;
    using System.Xml;

    using WELVAVEX.Common.Xml.AuditData;

    public abstract class MeteredDataWriter<T> : Writer<T> where T : IMeteredDataRecord
    {
        #region Public Methods and Operators

        public override void Open(string filename, string installSource = null)
        {
            this.Xr = new XmlTextWriter(filename, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };

            this.Filename = filename;

            this.Xr.WriteStartElement("AuditDataHardware");
            this.Xr.WriteAttributeString("creationTime", System.DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            this.Xr.WriteAttributeString("version", "4.4");
            this.Xr.WriteAttributeString("dataID", "DataExtract");
            this.Xr.WriteAttributeString("Type", XmlType);
            this.Xr.WriteAttributeString("InstallSource", installSource);
        }

        /// <summary>
        /// Writes one usage element under its OU and Computer elements, so records must arrive
        /// sorted by business unit and then by device; records without a device name are skipped.
        /// </summary>
        public override void WriteRecord(T record)
        {
            // Records without a device name return here, before RecordWritten is set, so they
            // neither count as written nor change the open elements.
            bool isNewBusinessUnit = false;
            if (string.IsNullOrEmpty(record.DeviceName))
            {
                return;
            }

            this.RecordWritten = true;

            if (record.BusinessUnitPath != this.PrevBu)
            {
                isNewBusinessUnit = true;
                // While PrevBu still holds "@prevBU", no OU is taken to be open; otherwise the
                // open Computer and OU are both closed. Business unit paths compare
                // case-sensitively.
                if (this.PrevBu != "@prevBU")
                {
                    this.Xr.WriteEndElement();
                    this.Xr.WriteEndElement();
                }

                this.PrevBu = record.BusinessUnitPath;
                this.Xr.WriteStartElement("OU");
                this.Xr.WriteAttributeString("Path", record.BusinessUnitPath);
            }

            // Device names compare ignoring case, and a new business unit always starts a new
            // Computer. For example, records (X, PC1), (X, pc1), (X, PC2), (Y, PC2) give OU X
            // holding PC1 with two entries and PC2, then OU Y holding PC2.
            if (!string.Equals(record.DeviceName, this.PrevComputer, StringComparison.OrdinalIgnoreCase) || isNewBusinessUnit)
            {
                // After a new business unit the Computer was already closed above, so closing here
                // would end the OU just opened.
                if (!isNewBusinessUnit)
                {
                    this.Xr.WriteEndElement();
                }

                this.Xr.WriteStartElement("Computer");
                this.Xr.WriteAttributeString("Name", record.DeviceName);
                this.PrevComputer = record.DeviceName;
            }

            this.Xr.WriteStartElement(XmlElementName);
            // WriteProductDetails must write only attributes, because the usage attributes follow
            // on the same element and XmlWriter rejects attributes after content. Dates use the
            // round-trip "o" format in invariant culture, and each attribute is omitted when its
            // value is missing or empty.
            WriteProductDetails(this.Xr, record);
            if (record.PeriodStart.HasValue) this.Xr.WriteAttributeString("PeriodStart", record.PeriodStart.Value.ToString("o", CultureInfo.InvariantCulture));
            if (record.PeriodEnd.HasValue) this.Xr.WriteAttributeString("PeriodEnd", record.PeriodEnd.Value.ToString("o", CultureInfo.InvariantCulture));
            if (record.FirstUsageDate.HasValue) this.Xr.WriteAttributeString("FirstUsed", record.FirstUsageDate.Value.ToString("o", CultureInfo.InvariantCulture));
            if (record.LastUsageDate.HasValue) this.Xr.WriteAttributeString("LastUsed", record.LastUsageDate.Value.ToString("o", CultureInfo.InvariantCulture));
            if (record.UsageCount.HasValue) this.Xr.WriteAttributeString("Count", XmlConvert.ToString(record.UsageCount.Value));
            if (!string.IsNullOrEmpty(record.UsageTime)) this.Xr.WriteAttributeString("Time", record.UsageTime);
            if (!string.IsNullOrEmpty(record.LastUserName)) this.Xr.WriteAttributeString("LastUser", record.LastUserName);
            this.Xr.WriteEndElement();
        }

        #endregion

        protected abstract void WriteProductDetails(XmlTextWriter writer, T record);

        protected abstract string XmlElementName { get; }

        protected abstract string XmlType { get; }
    }
}
