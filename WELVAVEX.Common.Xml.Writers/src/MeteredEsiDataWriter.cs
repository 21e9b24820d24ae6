/*
 * Specialises the generic metered data writer for ESI records by supplying the EsiMeterData
 * element name, the METESI type code and the per-record product details.
 */
namespace WELVAVEX.Common.Xml.Writers
{
    using System.Xml;

    using AuditData;

    public class MeteredEsiDataWriter : MeteredDataWriter<IMeteredEsiDataRecord>
    {
        #region Properties

        protected override string XmlElementName
        {
            get
            {
                return "EsiMeterData";
            }
        }

        protected override string XmlType
        {
            get
            {
                return "METESI";
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes publisher, product and product version as attributes; the record's manufacturer
        /// goes under the Pub name.
        /// </summary>
        protected override void WriteProductDetails(XmlTextWriter writer, IMeteredEsiDataRecord record)
        {
            writer.WriteAttributeString("Pub", record.Manufacturer);
            writer.WriteAttributeString("Prd", record.Product);
            writer.WriteAttributeString("PrdVer", record.ProductVersion);
        }

        #endregion
    }
}
