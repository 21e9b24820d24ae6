/*
 * Writes installed-application records into an AuditDataEsi document nested as OU, Computer and
 * ARP elements, followed by a Tags lookup table. Each WriteRecord call first trims key fields and
 * replaces characters XML cannot hold. It then compares the OU path and computer name with the
 * previous record's to decide which elements to end and start. Tag names are replaced by small
 * numeric codes assigned in first-seen order, and Close writes the table mapping codes back to
 * names. Records are grouped only when consecutive, so input should be sorted by OU path and then
 * computer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using WELVAVEX.Common.Xml.AuditData;

namespace WELVAVEX.Common.Xml.Writers
{
    public class MsiWriter : Writer<IMsiDataRecord>
    {
        /// <summary>
        /// Maps each tag name to its numeric code; codes start at 1 and follow the order in which
        /// tags are first seen across all records written.
        /// </summary>
        private readonly Dictionary<string, ushort> Tags = new Dictionary<string, ushort>();

        public override void Open(string filename, string installSource = null)
        {
            this.Xr = new XmlTextWriter(filename, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };
            Filename = filename;

            this.Xr.WriteStartElement("AuditDataEsi");
            this.Xr.WriteAttributeString("InstallSource", installSource ?? "");
        }

        public void Open(System.IO.Stream stream, string installSource = null)
        {
            this.Xr = new XmlTextWriter(stream, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };

            this.Xr.WriteStartElement("AuditDataEsi");
            this.Xr.WriteAttributeString("InstallSource", installSource ?? "");
        }

        public override void WriteRecord(IMsiDataRecord msiData)
        {
            bool isNewBusinessUnit = false;

            // Trimming runs first: it rejects a null record with ArgumentNullException before
            // reflection touches it, and it turns a whitespace-only computer name into an empty
            // one, which the check below then drops.
            this.TrimMsiFields(msiData);
            this.ReplaceInvalidXmlCharacters(msiData);

            if (string.IsNullOrEmpty(msiData.ComputerName))
            {
                return;
            }

            this.RecordWritten = true;

            // A changed path ends the open Computer and OU; "@prevBU" means nothing is open yet,
            // so the first record only starts an OU.
            if (msiData.BusinessUnitPath != this.PrevBu)
            {
                isNewBusinessUnit = true;
                if (this.PrevBu == "@prevBU")
                {
                    this.PrevBu = msiData.BusinessUnitPath;
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", msiData.BusinessUnitPath);
                }
                else
                {
                    this.PrevBu = msiData.BusinessUnitPath;
                    this.Xr.WriteEndElement();
                    this.Xr.WriteEndElement();
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", msiData.BusinessUnitPath);
                }
            }

            // Computer names compare ignoring case. The Typ attribute comes from the first record
            // of each Computer element, and later records for the same computer do not change it.
            if (!string.Equals(msiData.ComputerName, this.PrevComputer, StringComparison.OrdinalIgnoreCase) || isNewBusinessUnit)
            {
                if (!isNewBusinessUnit)
                {
                    this.Xr.WriteEndElement();
                }

                this.Xr.WriteStartElement("Computer");
                this.Xr.WriteAttributeString("Name", msiData.ComputerName);

                if (!string.IsNullOrEmpty(msiData.Type))
                {
                    this.Xr.WriteAttributeString("Typ", msiData.Type);
                }

                this.PrevComputer = msiData.ComputerName;
            }

            this.Xr.WriteStartElement("ARP");
            this.Xr.WriteAttributeString("Pub", msiData.Publisher);
            this.Xr.WriteAttributeString("Prd", msiData.Product);
            this.Xr.WriteAttributeString("Ver", msiData.Version);

            if (!string.IsNullOrEmpty(msiData.Description))
            {
                this.Xr.WriteAttributeString("Dsc", msiData.Description);
            }

            if (!string.IsNullOrEmpty(msiData.Metric))
            {
                this.Xr.WriteAttributeString("Mtr", msiData.Metric);
            }

            if (msiData.Quantity.HasValue)
            {
                this.Xr.WriteAttributeString("Qty", XmlConvert.ToString(msiData.Quantity.Value));
            }

            if (!string.IsNullOrEmpty(msiData.ApplicationInstance))
            {
                this.Xr.WriteAttributeString("Inst", msiData.ApplicationInstance);
            }

            if (msiData.InstallDate.HasValue)
            {
                // Written with the invariant culture, like the dates in the other writers.
                this.Xr.WriteAttributeString("InstallDt", msiData.InstallDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }

            // Tags are encoded as a comma-separated list of codes: a record tagged A and B gets
            // "1,2", and a later record tagged B and C gets "2,3", with C newly given code 3. The
            // Any check matters because Aggregate without a seed throws on an empty sequence.
            if (msiData.Tags != null && msiData.Tags.Any())
            {
                foreach (string tag in msiData.Tags)
                {
                    if (!this.Tags.ContainsKey(tag))
                    {
                        this.Tags.Add(tag, (ushort)(this.Tags.Count + 1));
                    }
                }

                this.Xr.WriteAttributeString("Tag", msiData.Tags.Select(x => this.Tags[x].ToString()).Aggregate((a, x) => a + "," + x));
            }

            this.Xr.WriteEndElement();
        }

        /// <summary>
        /// Uses reflection over the string properties of IMsiDataRecord and rewrites each non-empty
        /// value, replacing every character outside the XML 1.0 character ranges with a question
        /// mark. Each character maps to exactly one output character, so a builder whose capacity
        /// and maximum equal the original length always fits. Surrogate halves lie outside the
        /// accepted ranges, so a character beyond U+FFFF becomes two question marks.
        /// </summary>
        private void ReplaceInvalidXmlCharacters(IMsiDataRecord msiData)
        {
            IEnumerable<PropertyInfo> stringProperties = typeof(IMsiDataRecord).GetProperties().Where(x => x.PropertyType == typeof(string));

            foreach (PropertyInfo propInfo in stringProperties)
            {
                string value = (propInfo.GetValue(msiData, null))?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    var builder = new StringBuilder(value.Length, value.Length);
                    foreach (char c in value.ToCharArray())
                    {
                        if (c == '\x9' || c == '\xA' || c == '\xD' || (c >= '\x20' && c <= '\xD7FF') || (c >= '\xE000' && c <= '\xFFFD'))
                        {
                            builder.Append(c);
                        }
                        else
                        {
                            builder.Append("?");
                        }
                    }

                    propInfo.SetValue(msiData, builder.ToString());
                }
            }
        }

        /// <summary>
        /// Trims only the computer name, product, publisher and version; other fields keep their
        /// surrounding whitespace.
        /// </summary>
        private void TrimMsiFields(IMsiDataRecord msiData)
        {
            if (msiData == null)
            {
                throw new ArgumentNullException("msiData");
            }

            if (!string.IsNullOrEmpty(msiData.ComputerName))
            {
                msiData.ComputerName = msiData.ComputerName.Trim();
            }

            if (!string.IsNullOrEmpty(msiData.Product))
            {
                msiData.Product = msiData.Product.Trim();
            }

            if (!string.IsNullOrEmpty(msiData.Publisher))
            {
                msiData.Publisher = msiData.Publisher.Trim();
            }

            if (!string.IsNullOrEmpty(msiData.Version))
            {
                msiData.Version = msiData.Version.Trim();
            }
        }

        public override void Close()
        {
            // With no record written, the writer is flushed and closed before the exception, which
            // releases the file or stream.
            if (!this.RecordWritten)
            {
                this.Xr.Flush();
                this.Xr.Close();

                throw new InvalidOperationException("No record(s) written to file.");
            }

            this.Xr.WriteEndElement(); // Computer
            this.Xr.WriteEndElement(); // OU

            // The Tags table is written after the last OU ends and lists each code with its full
            // tag name, in the dictionary's enumeration order.
            this.Xr.WriteStartElement("Tags");
            foreach (KeyValuePair<string, ushort> tag in this.Tags)
            {
                this.Xr.WriteStartElement("Tag");
                this.Xr.WriteAttributeString("Code", tag.Value.ToString());
                this.Xr.WriteAttributeString("FullName", tag.Key);
                this.Xr.WriteEndElement();
            }

            this.Xr.WriteEndElement(); // Tags

            this.Xr.Flush();
            this.Xr.Close();
        }
    }
}
