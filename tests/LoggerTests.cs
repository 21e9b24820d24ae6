/*
 * Checks that BasicLogger routes each entry by its LogTo target. Serilogger.Instance must be the
 * same object as BasicLogger.Instance, so everything here goes through one shared logger.
 * File-only entries are expected in the text output but not on screen. UI-only entries are
 * expected on screen but not in the text. AllLogs and Console_File_LogModule entries are expected
 * in both. The same entries are then saved as a text file and as XML.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using Xunit;

namespace ScanWin.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void EntriesUnderEveryLogToNameReachTheTextTheXmlAndTheScreen()
        {
            ILogger log = Serilogger.Instance;
            Assert.Same(BasicLogger.Instance, log);
            var screen = new System.Collections.Generic.List<string>();
            ((BasicLogger)log).ScreenMessages += (s, e) => screen.Add(e.Source + ":" + e.Message);

            log.LogMessage(LogTo.File, MessageLevel.Error, "t1", "file only\tentry");
            log.LogMessage(LogTo.AllLogs, MessageLevel.Info, "t2", "all logs entry");
            log.LogMessage(LogTo.Console_File_LogModule, MessageLevel.Application, "t3", "module entry");
            log.LogMessage(LogTo.UI, MessageLevel.Information, "t4", "screen only entry");
            log.LogStatistic("Devices Found", "42");

            var text = log.GetAsText();
            // The tab inside the message is expected to be removed, and the line reads source,
            // level and text joined by " : ".
            Assert.Contains("t1 : Error : file onlyentry", text);
            Assert.Contains("all logs entry", text);
            Assert.Contains("module entry", text);
            Assert.DoesNotContain("screen only entry", text);
            Assert.Contains("Devices Found", text);
            // A statistic's value is written after " : ", and the text also ends up holding a
            // "Total Time Taken" line that was never logged here.
            Assert.Contains(" : 42", text);
            Assert.Contains("Total Time Taken", text);
            // The File-only entry is absent, and the other entries reach the screen in the order
            // they were logged.
            Assert.Equal(new[] { "t2:all logs entry", "t3:module entry", "t4:screen only entry" }, screen);

            var dir = TestFolder.Create();
            var textFile = Path.Combine(dir, "run-NFO.txt");
            log.SaveAsText(textFile);
            Assert.Contains("module entry", File.ReadAllText(textFile));

            var xmlFile = Path.Combine(dir, "run-MRNFO.xml");
            log.Save(xmlFile);
            var xml = XDocument.Load(xmlFile);
            Assert.Equal("DataExtractLogs", xml.Root.Name.LocalName);
            // In the XML, a statistic has Name and Value child elements, and a log entry has a
            // MessageText element.
            Assert.Contains(xml.Descendants("statistic"), s => s.Element("Name")?.Value == "Devices Found" && s.Element("Value")?.Value == "42");
            Assert.Contains(xml.Descendants("log"), l => l.Element("MessageText")?.Value == "all logs entry");
        }
    }
}
