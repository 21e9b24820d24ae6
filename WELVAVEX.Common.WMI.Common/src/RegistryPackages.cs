using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELVAVEX.Common.WMI.Common
{
    /// <summary>
    /// The registry package definitions (RegistryPackages.xml): publishers, each with packages
    /// naming the registry keys whose values are collected.
    /// </summary>
    public class RegistryPackages
    {
        [XmlElement("Publisher")]
        public List<RegistryPackagePublisher> Publishers { get; set; } = new List<RegistryPackagePublisher>();
    }

    public class RegistryPackagePublisher
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Package")]
        public List<RegistryPackage> Packages { get; set; } = new List<RegistryPackage>();
    }

    public class RegistryPackage
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Key")]
        public List<string> Keys { get; set; } = new List<string>();
    }
}
