namespace WELVAVEX.Common.Xml.Writers
{
    using System.Globalization;
    using System.Xml;

    using WELVAVEX.Common.Xml.AuditData;

    /// <summary>
    /// Base for metered usage writers; subclasses supply the element name, the Type attribute and
    /// the product attributes.
    /// </summary>
    public abstract class MeteredDataWriter<T> : Writer<T> where T : IMeteredDataRecord
    {
        #region Public Methods and Operators

        public override void Open(string filename, string installSource = null)
        {
            this.Xr = new XmlTextWriter(filename, System.Text.Encoding.UTF8) { Formatting = Formatting.Indented };

            this.Filename = filename;

            // The root element name is shared with hardware files; only the Type attribute tells
            // metered files apart.
            this.Xr.WriteStartElement("AuditDataHardware");
            this.Xr.WriteAttributeString("creationTime", System.DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
            this.Xr.WriteAttributeString("version", "4.4");
            this.Xr.WriteAttributeString("dataID", "DataExtract");
            this.Xr.WriteAttributeString("Type", XmlType);
            // A null install source is passed straight to WriteAttributeString.
            this.Xr.WriteAttributeString("InstallSource", installSource);
        }

        #endregion

        protected abstract void WriteProductDetails(XmlTextWriter writer, T record);

        protected abstract string XmlElementName { get; }

        protected abstract string XmlType { get; }
    }
}
