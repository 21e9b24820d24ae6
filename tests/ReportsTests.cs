/*
 * Tests Reports against a fresh data store. SaveReports is expected to write one products workbook
 * from every stored computer, with one row per source of evidence and one status row per computer.
 * An empty store produces no file and only a screen message. SaveCollectedFiles writes each
 * computer's collected file contents into numbered folders under the output folder, and nothing is
 * written outside it. The fixture builder gives one computer a row's worth of data for each report
 * source. ReportsTests also shares it with the end-to-end program test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Utilities.Helpers.ExcelHelper;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Data_Store;
using Xunit;

namespace ScanWin.Tests
{
    public class ReportsTests
    {
        /// <summary>
        /// Lists hold entries the report is expected to skip: two of the three products, one
        /// subscription, one licence and one process-history item produce no row. The daysSinceScan
        /// value sets how long ago the last successful scan was.
        /// </summary>
        internal static Computer AutodeskComputer(string name, int daysSinceScan, string installedFile)
        {
            return new Computer
            {
                NameFromWMI = name,
                DiscoveryName = name.ToLower(),
                LastSuccessfulScan = DateTime.UtcNow.AddDays(-daysSinceScan),
                Hardware = new Hardware { Domain = "corp", User = "ann", IpAddress = "127.0.0.11" },
                AutodeskSuite = new AutodeskSuite
                {
                    AutodeskProducts = new List<AutodeskProduct>
                    {
                        new AutodeskProduct { ComputerName = name, ProductName = "AutoCAD", MajorVersion = 2024, Domain = "corp", SerialNumber = "123-456", FriendlyName = "AutoCAD 2024", VersionString = "2024", Operator = "ops", ProductDescription = "CAD", LastScanDate = "2024-01-01" },
                        new AutodeskProduct { ComputerName = name, ProductName = "Old", MajorVersion = 2009 },
                        new AutodeskProduct { ComputerName = name, ProductName = "Found", MajorVersion = 2024, ProductFound = true }
                    },
                    AutodeskAdministrationItems = new List<AutodeskAdministrationItem> { new AutodeskAdministrationItem { Org = "org1", Value = "v1", XPath = "/x" } },
                    AutodeskProductKeys = new List<AutodeskProductKey> { new AutodeskProductKey { Org = "org2", Type = "type", ProductNumber = "001", SerialNumber = "sn" } }
                },
                Subscriptions = new List<Subscription>
                {
                    new Subscription { ComputerName = name, DecodedContentType = "AutodeskSidecar", Serial = "sc-1", Product = "ann@example.org", Description = "sidecar" },
                    new Subscription { ComputerName = name, DecodedContentType = "Other", Serial = "x" }
                },
                LicenceServer = new LicenceServer { ServerName = "lic1", LicenceFile = "27000@lic1" },
                AutodeskLicences = new List<AutodeskLicence>
                {
                    new AutodeskLicence { ComputerName = name, SerialNumber = "999", ProductName = "Revit", Year = "2023", LicenseServerStatus = "OK", LocalServerStatus = "Local" },
                    new AutodeskLicence { ComputerName = name, SerialNumber = "000" }
                },
                AutodeskProcessHistory = new List<AutodeskProcessHistoryItem>
                {
                    new AutodeskProcessHistoryItem { Product = "AutoCAD", ProductName = "AutoCAD 2024", Year = "2024", LastRun = new DateTime(2024, 2, 3), FullFileName = installedFile },
                    new AutodeskProcessHistoryItem { Product = "Inventor Publisher 2020", ProductName = "Publisher", FullFileName = installedFile }
                },
                ActiveDirectory = new ActiveDirectoryInfo { CreatedDate = new DateTime(2020, 1, 1), LastLogonDate = new DateTime(2024, 2, 1), Location = "Leeds" }
            };
        }

        [Fact]
        public void SaveReportsWritesTheAutodeskWorkbookFromTheStore()
        {
            var store = TestStore.Fresh();
            var output = TestFolder.Create();
            var installed = Path.Combine(output, "acad.exe");
            File.WriteAllText(installed, "x");
            var recent = AutodeskComputer("PC-A", 2, installed);
            store.AddComputer(recent);
            // PC-B was last scanned 200 days ago against PC-A's 2, which decides the status row
            // each gets below.
            store.AddComputer(AutodeskComputer("PC-B", 200, installed));

            new Reports().SaveReports(Path.Combine(output, "scan"));

            var book = new ExcelHelper(Path.Combine(output, "AutodeskProducts.xlsx"), true);
            // Skipping 21 headers checks the 22nd to 24th columns.
            Assert.Equal(new[] { "Machine_Location", "Region", "Notes" }, book.GetColumnNames("AutodeskProducts", true).Skip(21).Take(3));
            var rows = book.GetWorksheetAsObjects<AutodeskScoutItem>("AutodeskProducts").ToList();
            var a = rows.Where(r => r.PC_Name == "PC-A").ToList();
            // A row's key is its source joined to its action, or to its description when the
            // action is null. Rows without a source therefore start with "|".
            string Key(AutodeskScoutItem r) => r.Source + "|" + (r.Action ?? r.Description);

            // Ten rows for PC-A, four for PC-B and one row with no PC name make 15.
            Assert.Equal(15, rows.Count);
            Assert.Equal(new[] { "ADLM Data|Activation Request", "Active Directory|AD Created", "Active Directory|AD Login", "Administration|Administration",
                                 "Last Used|Last Used", "Network License Server|", "Serialit|", "Subscription Data|", "WMI-Install|CAD", "|Successful" },
                         a.Select(Key).OrderBy(k => k, StringComparer.Ordinal));
            // The old computer keeps only its directory rows, its install row and a "Scan Failed"
            // status row.
            Assert.Equal(new[] { "Active Directory|AD Created", "Active Directory|AD Login", "WMI-Install|CAD", "|Scan Failed" },
                         rows.Where(r => r.PC_Name == "PC-B").Select(Key).OrderBy(k => k, StringComparer.Ordinal));

            var computerRow = a.Single(r => r.Source == null);
            Assert.Equal("127.0.0.11", computerRow.IP_Address);
            Assert.Equal("corp", computerRow.Domain);
            Assert.Equal("ann", computerRow.User);
            // The query date is written as text in local time, and it must keep enough precision
            // to equal the stored UTC time exactly once parsed back.
            Assert.Equal(recent.LastSuccessfulScan, DateTime.Parse(computerRow.Query_Date).ToUniversalTime());
            var product = a.Single(r => r.Source == "WMI-Install");
            Assert.Equal("ops", product.Operators);
            Assert.Equal("AutoCAD 2024", product.Autodesk_Products);
            Assert.Equal("sc-1", a.Single(r => r.Source == "Subscription Data").SideCar_ID);
            Assert.Equal("27000@lic1", a.Single(r => r.Source == "Network License Server").ADSKFLEX_License_File);
            // The licence row joins the server status and the local status with " --> ".
            Assert.Equal("OK --> Local", a.Single(r => r.Source == "ADLM Data").Action_Date);
            Assert.True(a.Single(r => r.Source == "Last Used").Scan_Successful);
            Assert.Equal("Leeds", a.Single(r => r.Action == "AD Login").Machine_Location);
            var admin = a.Single(r => r.Source == "Administration");
            // Org, Value and XPath fill the three ADLM columns. The XPath "/x" is what gives the
            // double slash.
            Assert.Equal("org1/v1//x", admin.ADLM_User_Name + "/" + admin.ADLM_Data + "/" + admin.ADLM_Node_ID);
            var serial = a.Single(r => r.Source == "Serialit");
            Assert.Equal("org2/001/sn", serial.ADLM_User_Name + "/" + serial.ADLM_Node_ID + "/" + serial.Serial_Number);
            // The row without a PC name carries the same query date as PC-A's status row.
            Assert.Equal(computerRow.Query_Date, rows.Single(r => r.PC_Name == null).Query_Date);
        }

        [Fact]
        public void ReportItemsThatDifferOnlyInCaseAreOneRow()
        {
            // Distinct collapses each pair, so equality for both item types ignores case in every
            // compared field.
            Assert.Single(new[] { new KvpReportItem { Key = "Port", Value = "27000@lic1" }, new KvpReportItem { Key = "PORT", Value = "27000@LIC1" } }.Distinct());
            Assert.Single(new[] { new ComputerKvpReportItem { Computer = "PC-A", Key = "Server", Value = "lic1" }, new ComputerKvpReportItem { Computer = "pc-a", Key = "server", Value = "LIC1" } }.Distinct());
        }

        [Fact]
        public void AnEmptyStoreWritesNothing()
        {
            TestStore.Fresh();
            var output = TestFolder.Create();
            var screen = new List<string>();
            // The handler is kept in a variable so the finally block can detach it from the shared
            // logger, which outlives this test.
            EventHandler<LoggerEventArgs> handler = (s, e) => screen.Add(e.Message);
            ((BasicLogger)BasicLogger.Instance).ScreenMessages += handler;
            try
            {
                new Reports().SaveReports(Path.Combine(output, "scan"));
            }
            finally
            {
                ((BasicLogger)BasicLogger.Instance).ScreenMessages -= handler;
            }

            // No file at all is written, not even an empty workbook.
            Assert.Empty(Directory.GetFiles(output));
            Assert.Contains("No data to save...", screen);
        }

        [Fact]
        public void SaveCollectedFilesWritesEachComputersFilesInsideTheFolder()
        {
            var store = TestStore.Fresh();
            // Of the four entries, one has a name climbing out of the folder and one has no
            // contents. The test expects neither to be written.
            store.AddComputer(new Computer
            {
                NameFromWMI = "PC-A",
                Files = new List<FileInformation>
                {
                    new FileInformation { Description = "Get LMUTIL", FileName = "lmutil.txt", FileContents = "status ok" },
                    new FileInformation { Description = "License", FileName = "lic.dat", FileContents = new byte[] { 1, 2, 3 } },
                    new FileInformation { Description = "Escape", FileName = "../../escape.txt", FileContents = "no" },
                    new FileInformation { Description = "Empty", FileName = "none.txt" }
                }
            });
            // A computer named ".." is expected to produce no folder, so nothing lands above the
            // output folder.
            store.AddComputer(new Computer { NameFromWMI = "..", DiscoveryName = "..", Files = new List<FileInformation> { new FileInformation { Description = "Up", FileName = "up.txt", FileContents = "no" } } });
            // Output goes into a subfolder so that the parent can be searched for files that
            // escaped it.
            var output = Path.Combine(TestFolder.Create(), "files");

            new Reports().SaveCollectedFiles(output);

            // The first entry lands in File2-GetLMUTIL and the second in File3-License. The folder
            // name joins the number to the description with its space removed.
            Assert.Equal("status ok", File.ReadAllText(Path.Combine(output, "PC-A", "File2-GetLMUTIL", "lmutil.txt")));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(output, "PC-A", "File3-License", "lic.dat")));
            Assert.Equal(new[] { "PC-A" }, Directory.GetDirectories(output).Select(Path.GetFileName));
            // Only the text file and the byte file are written anywhere under the output folder.
            Assert.Equal(2, Directory.GetFiles(output, "*", SearchOption.AllDirectories).Length);
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(output), "*.txt", SearchOption.AllDirectories).Where(f => f.EndsWith("escape.txt") || f.EndsWith("up.txt")));
        }
    }
}
