/*
 * Tests Discovery.DiscoverDevices against each discovery source: a list file, one named computer,
 * an IP range, an exclusions file and a directory served on a local port, plus the ways a run can
 * fail. Every test calls Start first, which resets the test store and clears the shared
 * MessagesAndStatistics singleton, so message and statistic checks see only the current run. The
 * options it returns are the ones Discovery reads, since each test sets fields on them and the run
 * then behaves accordingly. Results are read back from the DiscoveredDevicesModel singleton and
 * from recorded statistics.
 */
using System.IO;
using System.Linq;
using System.Net;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.DeviceDiscovery;
using Xunit;

namespace ScanWin.Tests
{
    public class DiscoveryTests
    {
        /// <summary>The directory stand-in that stubs/ActiveDirectory/start.sh runs.</summary>
        private const string Directory = "127.0.0.1:38901/DC=scantest";

        /// <summary>
        /// The order matters: the store and the message log are reset before the options are taken,
        /// and the caller then fills in only the switches its case needs.
        /// </summary>
        private static Options Start()
        {
            TestStore.Fresh();
            MessagesAndStatistics.Instance.Clear();
            return TestStore.NoSwitches();
        }

        /// <summary>
        /// This is a substring match over every message of any level, so a true result does not say
        /// which message matched.
        /// </summary>
        private static bool Logged(string text) => MessagesAndStatistics.Instance.Messages.Any(m => m.MessageText.Contains(text));

        /// <summary>
        /// Last picks the most recent value when a name was recorded more than once, and throws
        /// InvalidOperationException when no statistic has that name.
        /// </summary>
        private static string Statistic(string name) => MessagesAndStatistics.Instance.Statistics.Last(s => s.Name == name).Value;

        [Fact]
        public void ListFileGivesOneDevicePerNameAndDropsNamesThatDoNotResolve()
        {
            var options = Start();
            options.DeviceFile = Path.Combine(TestFolder.Create(), "devices.txt");
            // Besides a comment line and a blank line, the file has two spellings of the local
            // host (one padded and in another case) and a name that cannot resolve. The test
            // expects a single device and the statistic "2".
            File.WriteAllLines(options.DeviceFile, new[] { "# computers", "", "localhost", "  LocalHost  ", "no-such-host.invalid" });

            Assert.True(new Discovery().DiscoverDevices());

            // Single also asserts that the two local-host lines became one device and that the
            // unresolvable name added nothing.
            var device = DiscoveredDevicesModel.Instance.DiscoveredDevices.Single();
            Assert.Equal(IpHelper.GetLocalComputerFqdn(), device.Name);
            Assert.Equal(DiscoverySourceType.File, device.DiscoverySource);
            Assert.NotNull(device.IpAddress);
            Assert.Equal("2", Statistic("Computers from file"));
        }

        [Fact]
        public void AMissingListFileFailsTheRunAndWritesTheNfoText()
        {
            var options = Start();
            var dir = TestFolder.Create();
            options.DeviceFile = Path.Combine(dir, "missing.txt");
            // The base name makes the failure text land in scan-NFO.txt inside the same folder,
            // which is read below.
            options.BaseFileName = Path.Combine(dir, "scan");

            Assert.False(new Discovery().DiscoverDevices());
            Assert.Contains("Unable to read specified computers file", File.ReadAllText(options.BaseFileName + "-NFO.txt"));
        }

        [Fact]
        public void ANamedComputerIsAddedWithoutALookup()
        {
            var options = Start();
            // The name cannot resolve, yet the device is still expected, with the name kept as
            // given and no address.
            options.ComputerName = "no-such-host.invalid";

            Assert.True(new Discovery().DiscoverDevices());
            var device = DiscoveredDevicesModel.Instance.DiscoveredDevices.Single();
            Assert.Equal("no-such-host.invalid", device.Name);
            Assert.Equal(DiscoverySourceType.Specified, device.DiscoverySource);
            Assert.Null(device.IpAddress);
        }

        [Fact]
        public void AnIpRangeFindsTheAddressesThatAnswer()
        {
            var options = Start();
            options.DiscoveryFromIpRange = true;
            // The range is inclusive at both ends, so three loopback addresses are scanned and all
            // three are expected back.
            options.DiscoveryIpRange = "127.0.0.1-127.0.0.3";

            Assert.True(new Discovery().DiscoverDevices());

            // Ordering by the address text is enough here because the three addresses differ only
            // in their last digit.
            var devices = DiscoveredDevicesModel.Instance.DiscoveredDevices.OrderBy(d => d.IpAddress.ToString()).ToList();
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2", "127.0.0.3" }, devices.Select(d => d.IpAddress.ToString()));
            Assert.All(devices, d => Assert.Equal(DiscoverySourceType.IpRange, d.DiscoverySource));
            Assert.Equal(IpHelper.GetLocalComputerFqdn(), devices[0].Name);
            // Where reverse lookup gives null, the device name is expected to be the address text.
            Assert.Equal(IpHelper.ResolveIpAddressToHost(devices[1].IpAddress) ?? "127.0.0.2", devices[1].Name);
        }

        [Fact]
        public void AnUnparsableRangeIsLoggedAndAddsNothing()
        {
            var options = Start();
            options.DiscoveryFromIpRange = true;
            // The start address is above the end address. The run is expected to fail, add no
            // device and log both the range error and the empty result.
            options.DiscoveryIpRange = "127.0.0.9-127.0.0.1";

            Assert.False(new Discovery().DiscoverDevices());
            Assert.Empty(DiscoveredDevicesModel.Instance.DiscoveredDevices);
            Assert.True(Logged("Invalid IP Range: 127.0.0.9-127.0.0.1"));
            Assert.True(Logged("No computers discovered"));
        }

        [Fact]
        public void ExclusionsFlagDevicesByNameAndAddress()
        {
            var options = Start();
            options.InventoryRequested = true;
            options.ComputerName = "named-pc.invalid";
            options.DiscoveryFromIpRange = true;
            options.DiscoveryIpRange = "127.0.0.2/31";
            options.ExclusionsFile = Path.Combine(TestFolder.Create(), "exclusions.txt");
            // The name entry differs from the option only in case, so exclusion by name is
            // expected to ignore case. The address entry excludes one of the two range devices.
            File.WriteAllLines(options.ExclusionsFile, new[] { "# not these", "NAMED-PC.invalid", "127.0.0.3" });

            Assert.True(new Discovery().DiscoverDevices());

            // The named computer has no address, so the projection falls back to its name. Two of
            // three are flagged, which leaves the "1" discovered below.
            Assert.Equal(new[] { "127.0.0.3", "named-pc.invalid" },
                DiscoveredDevicesModel.Instance.DiscoveredDevices.Where(d => d.ExcludeDevice).Select(d => d.IpAddress?.ToString() ?? d.Name).OrderBy(n => n));
            Assert.Equal("2", Statistic("Excluded computers"));
            Assert.Equal("1", Statistic("Computers Discovered"));
        }

        [Fact]
        public void ActiveDirectoryComputersAreAddedListedAndKeptInTheStore()
        {
            var options = Start();
            options.DiscoveryFromAd = true;
            // The domain is given as host:port followed by the base distinguished name.
            options.AdDomain = Directory;

            Assert.True(new Discovery().DiscoverDevices());

            var devices = DiscoveredDevicesModel.Instance.DiscoveredDevices.OrderBy(d => d.Name).ToList();
            Assert.Equal(new[] { "PC-ALPHA.scantest", "SRV-BETA.scantest" }, devices.Select(d => d.Name));
            // No message may mention GetFQDN; the names are expected to arrive complete with the
            // domain suffix.
            Assert.False(Logged("GetFQDN"));
            var beta = devices[1];
            Assert.Equal(DiscoverySourceType.AD, beta.DiscoverySource);
            Assert.Equal("scantest", beta.DnsDomain);
            Assert.Equal("Windows Server 2019 Standard", beta.OperatingSystem);
            Assert.Equal("10.0 (17763)", beta.OperatingSystemVersion);
            Assert.Equal("none", beta.OperatingSystemServicePack);
            Assert.Equal("Licence server", beta.Description);
            Assert.Equal("London", beta.Location);
            Assert.Equal("CN=SRV-BETA,DC=scantest", beta.DistinguishedName);
            Assert.Equal("2", Statistic("Computers from Active Directory"));

            // Lines starting with # are left out, so only the listed names are compared.
            var listed = File.ReadAllLines(TestStore.Path("AD_Computers.txt"));
            Assert.Equal(new[] { "PC-ALPHA.scantest", "SRV-BETA.scantest" }, listed.Where(l => !l.StartsWith("#")));

            var stored = WELVAVEX.Utilities.ScanWin.Data_Store.DataStore.Instance.GetComputer("SRV-BETA.scantest", null, null);
            Assert.Equal("scantest", stored.Hardware.Domain);
            Assert.Equal("Licence server", stored.ActiveDirectory.Description);
            Assert.Equal("CN=SRV-BETA,DC=scantest", stored.ActiveDirectory.DistinguishedName);
            Assert.Equal("Windows Server 2019 Standard", stored.Hardware.OperatingSystem);
        }

        [Fact]
        public void AnUnreachableDirectoryFailsTheRun()
        {
            var options = Start();
            options.DiscoveryFromAd = true;
            // Nothing is expected to listen on port 1, so the bind fails and the message repeats
            // the domain string exactly.
            options.AdDomain = "127.0.0.1:1/DC=scantest";

            Assert.False(new Discovery().DiscoverDevices());
            Assert.True(Logged("Unable to discover from domain 127.0.0.1:1/DC=scantest"));
        }

        [Fact]
        public void NoSourceAndNoExportFailsWithNoComputersDiscovered()
        {
            // The options are not touched, so no source is enabled and no export is requested.
            Start();

            Assert.False(new Discovery().DiscoverDevices());
            // This compares the whole text of the final message, so nothing may be logged after
            // it.
            Assert.Equal("No computers discovered", MessagesAndStatistics.Instance.LastMessage.MessageText);
        }
    }
}
