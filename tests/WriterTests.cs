/*
 * Tests the XML audit writers. Each test opens a writer on a new temporary file, writes records,
 * closes it, and reloads the result with LINQ to XML to check its layout. Records are grouped into
 * OU elements by BusinessUnitPath, with one element per computer or user beneath. Records with an
 * empty device or computer name are left out, and Close throws InvalidOperationException when
 * nothing was kept. The file also pins the record validity rules and the DateFunctions parsing and
 * formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using WELVAVEX.Common.Xml.AuditData;
using WELVAVEX.Common.Xml.AuditData.InstallSummary;
using WELVAVEX.Common.Xml.AuditData.UDApplications;
using WELVAVEX.Common.Xml.Writers;
using WELVAVEX.Common.Xml.Writers.HelperUtilities;
using Xunit;

namespace ScanWin.Tests
{
    public class WriterTests
    {
        /// <summary>
        /// Each call makes its own folder, so tests never write to the same file.
        /// </summary>
        private static string NewFile() => Path.Combine(TestFolder.Create(), "audit.xml");

        /// <summary>Computer names under each OU path, in document order.</summary>
        private static string Groups(XDocument xml, string ou = "OU", string path = "Path", string computer = "Computer", string name = "Name")
        {
            // Builds a string such as "A:PC1;B:PC2": each OU's path, a colon, then its child names
            // joined by commas, with OUs joined by semicolons. The optional names let the same
            // helper read User elements and the lower-case install summary layout.
            return string.Join(";", xml.Root.Elements(ou).Select(o => (string)o.Attribute(path) + ":" +
                string.Join(",", o.Elements(computer).Select(c => (string)c.Attribute(name)))));
        }

        [Fact]
        public void HardwareWriterGroupsComputersByOu()
        {
            var file = NewFile();
            var w = new HardwareWriter();
            w.Open(file, "ScanWin");
            w.WriteRecord(new HardwareDataRecord { DeviceName = "PC1", BusinessUnitPath = "A", OperatingSystem = "Windows 11" });
            // This record has an empty DeviceName and is absent from the expected output, so the
            // writer drops it.
            w.WriteRecord(new HardwareDataRecord { DeviceName = "", BusinessUnitPath = "A" });
            w.WriteRecord(new HardwareDataRecord { DeviceName = "PC2", BusinessUnitPath = "B" });
            w.Close();

            var xml = XDocument.Load(file);
            Assert.Equal("A:PC1;B:PC2", Groups(xml));
            // The operating system is written to the short attribute OS.
            Assert.Equal("Windows 11", (string)xml.Descendants("Computer").First().Attribute("OS"));
        }

        [Fact]
        public void ExeWriterWritesFilesUnderTheirComputer()
        {
            var file = NewFile();
            var w = new ExeWriter();
            w.Open(file, "ScanWin");
            w.WriteRecord(new ExeDataRecord { ComputerName = "PC1", BusinessUnitPath = "A", DriveLetter = "C", FilePath = @"\Tools", FileName = "a.exe", FileSize = 10, FileDate = new DateTime(2024, 1, 2) });
            // Lower-case "pc1" joins the existing PC1 element rather than opening a new one, so
            // grouping ignores case and the first spelling is kept.
            w.WriteRecord(new ExeDataRecord { ComputerName = "pc1", BusinessUnitPath = "A", FileName = "b.exe" });
            w.WriteRecord(new ExeDataRecord { ComputerName = "PC2", BusinessUnitPath = "A", FileName = "c.exe" });
            w.Close();

            var xml = XDocument.Load(file);
            Assert.Equal("A:PC1,PC2", Groups(xml));
            Assert.Equal(new[] { "a.exe", "b.exe" }, xml.Descendants("Computer").First().Elements("File").Select(f => (string)f.Attribute("Name")));
            // FileSize is written to the attribute Sz.
            Assert.Equal("10", (string)xml.Descendants("File").First().Attribute("Sz"));
        }

        [Fact]
        public void MsiWriterCodesTagsOncePerName()
        {
            var file = NewFile();
            var w = new MsiWriter();
            w.Open(file, "ScanWin");
            var culture = Thread.CurrentThread.CurrentCulture;
            // Thai culture uses the Buddhist calendar by default, where 2024 would format as 2567.
            // The InstallDt check below shows the writer formats dates independently of the
            // current culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                w.WriteRecord(new MsiDataRecord { ComputerName = "PC1", BusinessUnitPath = "A", Publisher = "Autodesk", Product = "AutoCAD", Version = "24", Tags = new List<string> { "cad", "design" }, InstallDate = new DateTime(2024, 3, 5) });
            }
            finally
            {
                // Restores the culture even if WriteRecord throws, so later code on this thread
                // keeps the original culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
            w.WriteRecord(new MsiDataRecord { ComputerName = "PC2", BusinessUnitPath = "B", Publisher = "Autodesk", Product = "Revit", Version = "24", Tags = new List<string> { "design" } });
            w.Close();

            var xml = XDocument.Load(file);
            Assert.Equal("A:PC1;B:PC2", Groups(xml));
            // Tag codes are given in first-seen order, so cad=1 and design=2. Revit's "design"
            // reuses code 2 rather than getting a new one, and each ARP lists its codes
            // comma-separated.
            Assert.Equal(new[] { "1,2", "2" }, xml.Descendants("ARP").Select(a => (string)a.Attribute("Tag")));
            Assert.Equal("2024-03-05", (string)xml.Descendants("ARP").First().Attribute("InstallDt"));
            // The code-to-name table is written once, as a Tags element under the root.
            Assert.Equal(new[] { "1=cad", "2=design" }, xml.Root.Element("Tags").Elements("Tag").Select(t => (string)t.Attribute("Code") + "=" + (string)t.Attribute("FullName")));
        }

        /// <summary>
        /// Test double for IUserDataRecord whose IsValid always returns true. Any user left out of
        /// the output must therefore be dropped by the writer's own checks.
        /// </summary>
        private class User : IUserDataRecord
        {
            public string Name { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string DistinguishedName { get; set; }
            public string CountryOfUse { get; set; }
            public string EmployeeId { get; set; }
            public string Company { get; set; }
            public string Department { get; set; }
            public string Manager { get; set; }
            public string JobTitle { get; set; }
            public string EmailAddress { get; set; }
            public string TelephoneNumber { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string PostCode { get; set; }
            public string Accounts { get; set; }
            public DateTime? LastSeenDate { get; set; }
            public string AssetLocation { get; set; }
            public string UserSpec1 { get; set; }
            public string UserSpec2 { get; set; }
            public string UserSpec3 { get; set; }
            public string UserSpec4 { get; set; }
            public string Office { get; set; }
            public bool? IsAdmin { get; set; }
            public bool? IsDisabled { get; set; }
            public string BusinessUnitPath { get; set; }
            public bool IsValid() => true;
        }

        [Fact]
        public void UserWriterGroupsUsersByOu()
        {
            var file = NewFile();
            var w = new UserWriter();
            w.Open(file, "ScanWin");
            w.WriteRecord(new User { Name = "ann", BusinessUnitPath = "A", LastSeenDate = new DateTime(2024, 5, 6), IsAdmin = true });
            w.WriteRecord(new User { Name = "bob", BusinessUnitPath = "B" });
            w.Close();

            var xml = XDocument.Load(file);
            Assert.Equal("A:ann;B:bob", Groups(xml, computer: "User"));
            var ann = xml.Descendants("User").First();
            // LastSeenDate is written to LSD as a date alone, and IsAdmin as lower-case "true".
            Assert.Equal("2024-05-06", (string)ann.Attribute("LSD"));
            Assert.Equal("true", (string)ann.Attribute("IsAdmin"));
        }

        [Fact]
        public void MeteredWritersGroupUsageByOuAndComputer()
        {
            var end = new DateTime(2024, 3, 31);
            var file = NewFile();
            var exe = new MeteredDataWriter();
            exe.Open(file, "ScanWin");
            exe.WriteRecord(new MeteredExeDataRecord { DeviceName = "PC1", BusinessUnitPath = "A", FileName = "acad.exe", FileSize = "100", FileVersion = "24.1", PeriodEnd = end, LastUsageDate = end, UsageCount = 3 });
            // Dropped for its empty device name: PC1 below holds only acad.exe and revit.exe.
            exe.WriteRecord(new MeteredExeDataRecord { DeviceName = "", BusinessUnitPath = "A", FileName = "skipped.exe" });
            // This record has no PeriodEnd or LastUsageDate, so IsValid would reject it, yet it is
            // still written. This writer therefore does not filter on IsValid.
            exe.WriteRecord(new MeteredExeDataRecord { DeviceName = "PC1", BusinessUnitPath = "A", FileName = "revit.exe" });
            exe.WriteRecord(new MeteredExeDataRecord { DeviceName = "PC2", BusinessUnitPath = "B", FileName = "inventor.exe", LastUserName = "ann" });
            exe.Close();

            var xml = XDocument.Load(file);
            // The root Type attribute tells the variants apart: METEXE here and METESI for the ESI
            // writer.
            Assert.Equal("METEXE", (string)xml.Root.Attribute("Type"));
            Assert.Equal("A:PC1;B:PC2", Groups(xml));
            Assert.Equal(new[] { "acad.exe", "revit.exe" }, xml.Descendants("Computer").First().Elements("MeterData").Select(m => (string)m.Attribute("Name")));
            var acad = xml.Descendants("MeterData").First();
            Assert.Equal("3", (string)acad.Attribute("Count"));
            // Compared after parsing, so the check holds whatever exact date-time text the writer
            // uses.
            Assert.Equal(end, DateTime.Parse((string)acad.Attribute("LastUsed")));
            Assert.Equal("ann", (string)xml.Descendants("MeterData").Last().Attribute("LastUser"));

            var esiFile = NewFile();
            var esi = new MeteredEsiDataWriter();
            esi.Open(esiFile, "ScanWin");
            esi.WriteRecord(new MeteredEsiDataRecord { DeviceName = "PC1", BusinessUnitPath = "A", Manufacturer = "Autodesk", Product = "AutoCAD", ProductVersion = "2024" });
            esi.Close();
            var esiXml = XDocument.Load(esiFile);
            Assert.Equal("METESI", (string)esiXml.Root.Attribute("Type"));
            Assert.Equal("Autodesk", (string)esiXml.Descendants("EsiMeterData").Single().Attribute("Pub"));
        }

        [Fact]
        public void InstallSummaryAndApplicationsWritersHoldTheirRecords()
        {
            var file = NewFile();
            var summary = new InstallSummaryWriter();
            summary.Open(file);
            summary.WriteRecord(new InstallSummaryComputer { Name = "PC1", BusinessUnitPath = "A", Products = new List<InstallSummaryComputerProduct> { new InstallSummaryComputerProduct { Name = "AutoCAD" } } });
            summary.WriteRecord(new InstallSummaryComputer { Name = "PC2", BusinessUnitPath = "B" });
            summary.Close();
            var xml = XDocument.Load(file);
            // The install summary uses lower-case element and attribute names, hence the
            // overridden helper arguments.
            Assert.Equal("A:PC1;B:PC2", Groups(xml, "ou", "path", "computer", "name"));
            Assert.Equal("AutoCAD", (string)xml.Descendants("product").Single().Attribute("name"));

            var appsFile = NewFile();
            // There is no Close call here; the file is loaded only after the using block ends, so
            // disposal is what completes it.
            using (var apps = new UDApplicationsWriter())
            {
                apps.Open(appsFile);
                var id = Guid.NewGuid();
                // Metadata and all consumers go in one call rather than record by record.
                apps.WriteRecords(new UDApplicationsMetadata { TotalFiles = 1 }, new[]
                {
                    new AppConsumer { Name = "PC1", Type = default(ConsumerType), Applications = new List<UDApplication>
                    {
                        new UDApplication { ProductId = id, ExeFiles = new List<UDExeFile> { new UDExeFile { Hash = "abc", Sources = new List<UDFileSource> { new UDFileSource { DataOrigin = "ScanWin", Quantity = 2 } } } } }
                    } }
                });
            }
            var appsXml = XDocument.Load(appsFile);
            Assert.Equal("PC1", (string)appsXml.Root.Element("consumer").Attribute("name"));
            // Quantity is written to the attribute qty.
            Assert.Equal("2", (string)appsXml.Descendants("source").Single().Attribute("qty"));
        }

        [Fact]
        public void CloseRefusesAFileWithNoRecord()
        {
            // No lambda leaves a kept record. The hardware and user records have empty names, the
            // metered record has no device name, and the exe and msi writers get none. Close must
            // throw for each, even for the user record whose IsValid returns true.
            var writers = new Action<string>[]
            {
                f => { var w = new HardwareWriter(); w.Open(f); w.WriteRecord(new HardwareDataRecord()); w.Close(); },
                f => { var w = new ExeWriter(); w.Open(f); w.Close(); },
                f => { var w = new MsiWriter(); w.Open(f); w.Close(); },
                f => { var w = new UserWriter(); w.Open(f); w.WriteRecord(new User()); w.Close(); },
                f => { var w = new MeteredDataWriter(); w.Open(f); w.WriteRecord(new MeteredExeDataRecord { FileName = "a.exe" }); w.Close(); },
            };
            foreach (var write in writers)
            {
                // Each case gets a new file, so a failure leaves nothing behind for the next one.
                Assert.Throws<InvalidOperationException>(() => write(NewFile()));
            }
        }

        [Fact]
        public void RecordValidityRules()
        {
            var end = DateTime.Today;
            // Msi needs ComputerName and Product, Exe needs ComputerName and FileName, and the
            // metered records need every field including LastUsageDate or ProductVersion.
            // InstallSummaryComputer passes even when empty.
            Assert.True(new MsiDataRecord { ComputerName = "PC1", Product = "AutoCAD" }.IsValid());
            Assert.False(new MsiDataRecord { ComputerName = "PC1" }.IsValid());
            Assert.True(new ExeDataRecord { ComputerName = "PC1", FileName = "a.exe" }.IsValid());
            Assert.False(new ExeDataRecord { FileName = "a.exe" }.IsValid());
            Assert.True(new HardwareDataRecord { DeviceName = "PC1" }.IsValid());
            Assert.False(new HardwareDataRecord().IsValid());
            Assert.True(new MeteredExeDataRecord { DeviceName = "PC1", FileName = "a.exe", FileSize = "1", FileVersion = "1", PeriodEnd = end, LastUsageDate = end }.IsValid());
            Assert.False(new MeteredExeDataRecord { DeviceName = "PC1", FileName = "a.exe", FileSize = "1", FileVersion = "1", PeriodEnd = end }.IsValid());
            Assert.True(new MeteredEsiDataRecord { DeviceName = "PC1", Manufacturer = "M", Product = "P", ProductVersion = "1", PeriodEnd = end, LastUsageDate = end }.IsValid());
            Assert.False(new MeteredEsiDataRecord { DeviceName = "PC1", Manufacturer = "M", Product = "P", PeriodEnd = end, LastUsageDate = end }.IsValid());
            Assert.True(new InstallSummaryComputer().IsValid());
        }

        [Fact]
        public void DateFunctionsReadBritishDatesFirstThenAmerican()
        {
            // Tried day-first: "03/04/2010" becomes 3 April.
            Assert.Equal(new DateTime(2010, 4, 3), DateFunctions.StringToDateTimeOrDefault("03/04/2010"));
            // "12/31/2010" fails day-first because 31 is not a month, so month-first gives 31
            // December.
            Assert.Equal(new DateTime(2010, 12, 31), DateFunctions.StringToDateTimeOrDefault("12/31/2010"));
            // Text that fails both orders, including an empty string, falls back to 1 January
            // 1900; the OrNull variant returns null instead.
            Assert.Equal(new DateTime(1900, 1, 1), DateFunctions.StringToDateTimeOrDefault("not a date"));
            Assert.Equal(new DateTime(1900, 1, 1), DateFunctions.StringToDateTimeOrDefault(""));
            Assert.Null(DateFunctions.StringToDateTimeOrNull("not a date"));
            Assert.Equal(new DateTime(2010, 12, 31), DateFunctions.StringToDateTimeOrNull("12/31/2010"));
            // GetXMLDate drops the time. GetXMLDateTime returns an empty string for null and
            // otherwise the round-trip form with seven fractional digits.
            Assert.Equal("2010-12-31", DateFunctions.GetXMLDate(new DateTime(2010, 12, 31, 5, 6, 7)));
            Assert.Equal(string.Empty, DateFunctions.GetXMLDateTime((DateTime?)null));
            Assert.Equal("2010-12-31T05:06:07.0000000", DateFunctions.GetXMLDateTime(new DateTime(2010, 12, 31, 5, 6, 7)));
        }
    }
}
