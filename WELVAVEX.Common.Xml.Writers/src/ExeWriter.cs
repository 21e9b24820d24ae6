/*
 * Streams executable-file audit records into XML nested as AuditDataExe, then OU, then Computer,
 * then File elements. Open starts the root element. Each WriteRecord call compares the record's OU
 * path and computer name with the previous record's, held in the inherited PrevBu and
 * PrevComputer, to decide which elements to end and start before appending one File element.
 * Records are grouped only when they arrive one after another, so input should be sorted by OU
 * path and then computer; an OU path seen again after a different one opens a second OU element.
 */
using System;

namespace WELVAVEX.Common.Xml.Writers
{
    using System.Globalization;
    using System.Xml;

    using AuditData;

    public class ExeWriter : Writer<IExeDataRecord>
    {
        #region Public Methods and Operators

        public override void WriteRecord(IExeDataRecord exeRec)
        {
            // Set when the OU changes, so the computer step below starts a Computer element even
            // if the name repeats, and does not end one because the OU change already did.
            bool isNewBusinessUnit = false;
            // Records without a computer name are dropped before anything is written or
            // RecordWritten is set.
            if (string.IsNullOrEmpty(exeRec.ComputerName))
            {
                return;
            }

            this.RecordWritten = true;

            #region Check the OU...

            // OU paths compare case-sensitively. "@prevBU" in PrevBu means no OU is open yet, so
            // the first record only starts an OU; later changes end the open Computer and OU
            // first.
            if (exeRec.BusinessUnitPath != this.PrevBu)
            {
                isNewBusinessUnit = true;
                if (this.PrevBu == "@prevBU")
                {
                    this.PrevBu = exeRec.BusinessUnitPath;
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", exeRec.BusinessUnitPath);
                }
                else
                {
                    this.PrevBu = exeRec.BusinessUnitPath;
                    this.Xr.WriteEndElement();
                    this.Xr.WriteEndElement();
                    this.Xr.WriteStartElement("OU");
                    this.Xr.WriteAttributeString("Path", exeRec.BusinessUnitPath);
                }
            }

            #endregion

            #region Check the computer...

            // Names compare ordinally ignoring case, so "PC01" followed by "pc01" stays in one
            // Computer element, which keeps the first spelling.
            if (!string.Equals(exeRec.ComputerName, this.PrevComputer, StringComparison.OrdinalIgnoreCase) || isNewBusinessUnit)
            {
                if (!isNewBusinessUnit)
                {
                    this.Xr.WriteEndElement();
                }

                this.Xr.WriteStartElement("Computer");
                this.Xr.WriteAttributeString("Name", exeRec.ComputerName);

                this.PrevComputer = exeRec.ComputerName;
            }

            #endregion

            this.Xr.WriteStartElement("File");
            this.Xr.WriteAttributeString("Drv", exeRec.DriveLetter);
            this.Xr.WriteAttributeString("Pth", exeRec.FilePath);
            this.Xr.WriteAttributeString("Name", exeRec.FileName);
            this.Xr.WriteAttributeString("Sz", XmlConvert.ToString(exeRec.FileSize));
            this.Xr.WriteAttributeString("Dt", exeRec.FileDate.ToString("o", CultureInfo.InvariantCulture));
            this.Xr.WriteAttributeString("Prd", exeRec.Product);
            this.Xr.WriteAttributeString("Mnf", exeRec.Manufacturer);
            this.Xr.WriteAttributeString("Ver", exeRec.Version);
            this.Xr.WriteAttributeString("Dsc", exeRec.Description);
            this.Xr.WriteEndElement();
        }
        public override void Open(string filename, string installSource = null)
        {
            this.Xr = new XmlTextWriter(filename, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };
            Filename = filename;

            this.Xr.WriteStartElement("AuditDataExe");
            this.Xr.WriteAttributeString("InstallSource", installSource);
        }

        /// <summary>
        /// The stream overload writes an empty string for a null install source and leaves the
        /// inherited Filename unset.
        /// </summary>
        public void Open(System.IO.Stream stream, string installSource = null)
        {
            this.Xr = new XmlTextWriter(stream, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };

            this.Xr.WriteStartElement("AuditDataExe");
            this.Xr.WriteAttributeString("InstallSource", installSource ?? "");
        }

        #endregion
    }
}
