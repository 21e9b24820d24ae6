/*
 * Checks the data store through its public calls, each test starting from TestStore.Fresh().
 * Saving writes DataStore.xml with its encrypted MD5 in a .md5 file beside it, and keeps a .bak
 * once a store already exists. Reloading logs a checksum mismatch but still loads, and it sets an
 * unreadable file aside as .bad and loads the backup. Lookup, header merge, clean-up by age and
 * adding discovered devices are checked on small hand-built sets of computers.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using Xunit;

namespace ScanWin.Tests
{
    public class DataStoreTests
    {
        /// <summary>
        /// A scanned computer: the WMI name as given, a discovery name of its lower case plus
        /// .corp.local, and a last successful scan daysAgo days back. For example, Scanned("PC1",
        /// 1) gives pc1.corp.local scanned a day ago.
        /// </summary>
        private static Computer Scanned(string wmiName, int daysAgo) => new Computer
        {
            NameFromWMI = wmiName,
            DiscoveryName = wmiName.ToLower() + ".corp.local",
            LastSuccessfulScan = DateTime.UtcNow.AddDays(-daysAgo)
        };

        [Fact]
        public void ComputersAreSavedWithChecksumAndBackupAndReloaded()
        {
            var store = TestStore.Fresh();
            store.AddComputer(Scanned("PC1", 1));
            store.SaveDataStore();
            var file = TestStore.Path("DataStore.xml");
            Assert.True(File.Exists(file));
            // The .md5 file holds the hash encrypted, so decrypting it must give the hash of the
            // file as it is now.
            Assert.Equal(FileHelpers.CalculateFileMd5(file), EncryptionHelper.DecryptString(File.ReadAllText(file + ".md5")));

            store.AddComputer(Scanned("PC2", 1));
            store.SaveDataStore();
            // The second save, over an existing store, leaves a .bak.
            Assert.True(File.Exists(TestStore.Path("DataStore.bak")));

            store.ReloadDataStore(false);
            // Computer.Name gives the WMI name here, not the discovery name.
            Assert.Equal(new[] { "PC1", "PC2" }, store.Computers.Select(c => c.Name).OrderBy(n => n));
            Assert.DoesNotContain(store.Log, l => l.Message.Contains("checksum"));

            // Editing the saved file breaks its checksum. Reload logs the mismatch yet keeps the
            // edited data, so PC3 is loaded.
            File.WriteAllText(file, File.ReadAllText(file).Replace("PC2", "PC3"));
            store.ReloadDataStore(false);
            Assert.Contains(store.Log, l => l.Message == "Data Store checksum does not match checksum file.");
            Assert.Contains(store.Computers, c => c.Name == "PC3");
        }

        [Fact]
        public void AnUnreadableStoreIsSetAsideAndTheBackupLoaded()
        {
            var store = TestStore.Fresh();
            store.AddComputer(Scanned("PC1", 1));
            store.SaveDataStore();
            store.AddComputer(Scanned("PC2", 1));
            store.SaveDataStore();
            // Cut-off XML that cannot be read. The backup, written before PC2 was saved, holds
            // only PC1.
            File.WriteAllText(TestStore.Path("DataStore.xml"), "<DataStoreModel><Computers>");

            store.ReloadDataStore(false);

            Assert.True(File.Exists(TestStore.Path("DataStore.bad")));
            Assert.Equal(new[] { "PC1" }, store.Computers.Select(c => c.Name));
            Assert.Equal("Loaded Data Store from backup.", MessagesAndStatistics.Instance.LastMessage.MessageText);
        }

        [Fact]
        public void GetComputerMatchesWmiNameDiscoveryNameFqdnAndAddress()
        {
            var store = TestStore.Fresh();
            var pc1 = Scanned("PC1", 1);
            var pc2 = new Computer { DiscoveryName = "pc2.corp.local" };
            var near = new Computer { DiscoveryName = "pc9", ConnectedIpAddress = "127.0.0.8" };
            // near and far share the name pc9. far's scan is 400 days old, yet the lookup with its
            // address returns it, so the address chooses between them.
            var far = new Computer { DiscoveryName = "pc9", ConnectedIpAddress = "127.0.0.9", LastSuccessfulScan = DateTime.UtcNow.AddDays(-400) };
            foreach (var c in new[] { pc1, pc2, near, far }) store.AddComputer(c);

            Assert.Same(pc1, store.GetComputer(null, "pc1", null));
            // The host part of a name in another domain still finds PC1.
            Assert.Same(pc1, store.GetComputer("PC1.other.domain", null, null));
            // PC2 has no WMI name, so the host part of its discovery name is matched, with case
            // ignored.
            Assert.Same(pc2, store.GetComputer(null, "PC2", null));
            Assert.Same(far, store.GetComputer("pc9", null, "127.0.0.9"));
            Assert.Null(store.GetComputer("pc404", null, null));
            // An address with no name finds nothing, even though far has that address.
            Assert.Null(store.GetComputer(null, null, "127.0.0.9"));
        }

        [Fact]
        public void MergeComputerHeaderCopiesTheScanHeader()
        {
            var store = TestStore.Fresh();
            var from = new Computer { DiscoveryName = "new-name", ErrorOccurred = true, ErrorMessage = "access denied", ScanStart = new DateTime(2024, 1, 1), ScanFinish = new DateTime(2024, 1, 2) };
            var to = new Computer { DiscoveryName = "old-name", ConnectedIpAddress = "127.0.0.5" };

            // from's discovery name, error and scan times are written into to, which is returned;
            // to keeps its own address where from has none.
            var merged = store.MergeComputerHeader(from, to);

            Assert.Same(to, merged);
            Assert.Equal("new-name", to.DiscoveryName);
            Assert.True(to.ErrorOccurred);
            Assert.Equal("access denied", to.ErrorMessage);
            Assert.Equal(new DateTime(2024, 1, 2), to.ScanFinish);
            Assert.Equal("127.0.0.5", to.ConnectedIpAddress);
        }

        [Fact]
        public void CleanUpRemovesUnscannedAndOldComputers()
        {
            var store = TestStore.Fresh();
            store.AddComputer(Scanned("RECENT", 1));
            store.AddComputer(Scanned("OLD", 200));
            store.AddComputer(new Computer { DiscoveryName = "exchange", NameFromWMI = "EXCHANGE", ExchangeInstance = new ExchangeInstance { ScanDate = DateTime.UtcNow.AddDays(-300) } });
            store.AddComputer(new Computer { DiscoveryName = "never-scanned" });

            // Zero removes nothing, even though OLD is 200 days old.
            Assert.Equal(0, store.RemoveOldComputers(0));
            // At 90 days, OLD goes at 200 days, and so does EXCHANGE, whose only date is an
            // Exchange scan 300 days back. never-scanned has no date and stays.
            Assert.Equal(2, store.RemoveOldComputers(90));
            Assert.Equal(new[] { "never-scanned", "RECENT" }, store.Computers.Select(c => c.Name).OrderBy(n => n));
            // Only the computer that was never scanned goes.
            Assert.Equal(1, store.RemoveNonScannedComputers());
            Assert.Equal(new[] { "RECENT" }, store.Computers.Select(c => c.Name));
        }

        [Fact]
        public void AnAdDeviceFillsTheComputersDirectoryData()
        {
            var store = TestStore.Fresh();
            var lastLogon = new DateTime(2024, 6, 1);
            store.AddDiscoveredDevice(new DiscoveredDevice
            {
                Name = "pc7.corp.local", IpAddress = IPAddress.Parse("127.0.0.7"), DiscoverySource = DiscoverySourceType.AD,
                DnsDomain = "corp.local", OperatingSystem = "Windows 11 Pro", OperatingSystemVersion = "10.0 (22631)",
                Description = "Reception", DistinguishedName = "CN=PC7,DC=corp,DC=local", Location = "York", IsEnabled = true, LastLogonDate = lastLogon
            });
            // A device from a file also gets a computer, but with no AD query date.
            store.AddDiscoveredDevice(new DiscoveredDevice { Name = "pc8", DiscoverySource = DiscoverySourceType.File });

            var pc7 = store.GetComputer("pc7.corp.local", null, "127.0.0.7");
            Assert.Equal("corp.local", pc7.Hardware.Domain);
            Assert.Equal("Windows 11 Pro", pc7.Hardware.OperatingSystem);
            // The device's LastLogonDate becomes the last seen date.
            Assert.Equal(lastLogon, pc7.Hardware.LastSeenDate);
            Assert.Equal("Reception", pc7.ActiveDirectory.Description);
            Assert.Equal("CN=PC7,DC=corp,DC=local", pc7.ActiveDirectory.DistinguishedName);
            Assert.Equal("York", pc7.ActiveDirectory.Location);
            Assert.True(pc7.ActiveDirectory.IsEnabled);
            Assert.True(pc7.ActiveDirectory.QueryDate.HasValue);
            Assert.True(pc7.IsActiveDirectoryOnly);
            Assert.Null(store.GetComputer("pc8", null, null).ActiveDirectory.QueryDate);
        }
    }
}
