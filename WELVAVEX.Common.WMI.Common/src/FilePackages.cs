/*
 * Turns the file package definitions read by XmlSerializer into flat lists of names for the WMI
 * scan: files to find, processes to look for and files to copy. Each As method runs the same
 * flattening in Items with a different selector, so every item keeps the publisher and package
 * that named it. The other classes carry only XML mapping attributes; repeated Publisher, Package,
 * File and Process elements fill lists that start empty.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELVAVEX.Common.WMI.Common
{
    /// <summary>
    /// The file package definitions (FilePackages.xml): publishers, each with packages naming the
    /// files and processes to look for and whether found files are copied.
    /// </summary>
    public class FilePackages
    {
        [XmlElement("Publisher")]
        public List<FilePackagePublisher> Publishers { get; set; } = new List<FilePackagePublisher>();

        public WmiFilesToFind AsWmiFilesToFind()
        {
            return new WmiFilesToFind { Files = Items(p => p.Files) };
        }

        public WmiProcesses AsWmiProcesses()
        {
            return new WmiProcesses { Processes = Items(p => p.Processes) };
        }

        public WmiFilesToCopy AsWmiFilesToCopy()
        {
            // A package whose CopyFiles attribute is false or absent adds no items here, while
            // AsWmiFilesToFind still lists its files.
            return new WmiFilesToCopy { Files = Items(p => p.CopyFiles ? p.Files : new List<string>()) };
        }

        /// <summary>
        /// Yields one item for each name in each package of each publisher, in document order. For
        /// example, publisher A whose package P lists File x.exe and y.dll gives two items, both
        /// with Publisher A and Package P.
        /// </summary>
        private List<WmiPackageItem> Items(System.Func<FilePackage, List<string>> names)
        {
            return (from publisher in Publishers
                    from package in publisher.Packages
                    from name in names(package)
                    select new WmiPackageItem { Publisher = publisher.Name, Package = package.Name, Name = name }).ToList();
        }
    }

    public class FilePackagePublisher
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement("Package")]
        public List<FilePackage> Packages { get; set; } = new List<FilePackage>();
    }

    public class FilePackage
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool CopyFiles { get; set; }

        [XmlElement("File")]
        public List<string> Files { get; set; } = new List<string>();

        [XmlElement("Process")]
        public List<string> Processes { get; set; } = new List<string>();
    }

    /// <summary>
    /// A file or process name to look for, with the publisher and package that name it.
    /// </summary>
    public class WmiPackageItem
    {
        public string Publisher { get; set; }
        public string Package { get; set; }
        public string Name { get; set; }
    }

    public class WmiFilesToFind
    {
        public List<WmiPackageItem> Files { get; set; }
    }

    public class WmiProcesses
    {
        public List<WmiPackageItem> Processes { get; set; }
    }

    public class WmiFilesToCopy
    {
        public List<WmiPackageItem> Files { get; set; }
    }
}
