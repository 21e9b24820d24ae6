/*
 * Specialises the generic metered data writer for executable records by supplying the MeterData
 * element name, the METEXE type code and the per-record file details.
 */
namespace WELVAVEX.Common.Xml.Writers
{
    using System.Xml;

    using AuditData;

    public class MeteredDataWriter : MeteredDataWriter<IMeteredExeDataRecord>
    {
        #region Properties

        protected override string XmlElementName
        {
            get
            {
                return "MeterData";
            }
        }

        protected override string XmlType
        {
            get
            {
                return "METEXE";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the file name, size and version as attributes, all taken from the record as text
        /// without conversion.
        /// </summary>
        protected override void WriteProductDetails(XmlTextWriter writer, IMeteredExeDataRecord record)
        {
            writer.WriteAttributeString("Name", record.FileName);
            writer.WriteAttributeString("Sz", record.FileSize);
            writer.WriteAttributeString("Ver", record.FileVersion);
        }

        #endregion
    }
}
