/*
 * Runs Program.Main end to end with command-line switches. A run over a one-line list file is
 * expected to return 0 and write the NFO text, the MRNFO XML, the products workbook and the data
 * store. A missing list file, an unknown switch, a switch without its value and the
 * AppSetting_MaxThreads switch shown are each expected to return 1. The store is seeded with a
 * computer first so the report has rows to write.
 */
using System.IO;
using System.Xml.Linq;
using WELVAVEX.Utilities.ScanWin;
using Xunit;

namespace ScanWin.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void ARunOnAListFileWritesTheNfoFilesTheReportAndTheStore()
        {
            var store = TestStore.Fresh();
            TestStore.NoSwitches();
            var dir = TestFolder.Create();
            store.AddComputer(ReportsTests.AutodeskComputer("PC-A", 1, Path.Combine(dir, "acad.exe")));
            var devices = Path.Combine(dir, "devices.txt");
            File.WriteAllLines(devices, new[] { "# this machine", "localhost" });
            var baseName = Path.Combine(dir, "scan");

            var exitCode = Program.Main(new[] { "-DeviceFile", devices, "-BaseFileName", baseName, "-ExportReports", "-IncludeMrNfo" });

            Assert.Equal(0, exitCode);
            // The statistic label is padded with spaces before ": 1", and either line ending is
            // accepted.
            Assert.Matches(@"Computers from file +: 1\r?\n", File.ReadAllText(baseName + "-NFO.txt"));
            Assert.Equal("DataExtractLogs", XDocument.Load(baseName + "-MRNFO.xml").Root.Name.LocalName);
            // The workbook is written into the base name's folder under its own fixed name, not
            // one built from "scan".
            Assert.True(File.Exists(Path.Combine(dir, "AutodeskProducts.xlsx")));
            Assert.Contains("<NameFromWMI>PC-A</NameFromWMI>", File.ReadAllText(TestStore.Path("DataStore.xml")));
        }

        [Fact]
        public void AMissingListFileOrAnUnknownSwitchExitsWithOne()
        {
            TestStore.Fresh();
            TestStore.NoSwitches();
            var baseName = Path.Combine(TestFolder.Create(), "scan");

            Assert.Equal(1, Program.Main(new[] { "-DeviceFile", baseName + ".missing", "-BaseFileName", baseName }));
            // Even a failed run writes the NFO text, next to the base name given.
            Assert.Contains("Unable to read specified computers file", File.ReadAllText(baseName + "-NFO.txt"));

            TestStore.NoSwitches();
            Assert.Equal(1, Program.Main(new[] { "-NoSuchSwitch" }));
            Assert.Equal(1, Program.Main(new[] { "-BaseFileName" }));
            Assert.Equal(1, Program.Main(new[] { "-AppSetting_MaxThreads", "4" }));
        }
    }
}
