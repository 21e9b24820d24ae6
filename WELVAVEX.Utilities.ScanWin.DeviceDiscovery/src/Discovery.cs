/*
 * Builds the set of devices to inventory from whichever sources the options enable: a device file,
 * the directory, one named computer and an IP range scan, with the first three adding entries to
 * the shared DiscoveredDevicesModel singleton. DiscoverDevices runs the sources in a fixed order
 * and keeps going after a failing one, only recording that the run should not proceed. Exclusions
 * come after every source so they can mark devices from any of them. Kept directory devices are
 * then written to the data store, and the result is false when a step failed or, unless reports or
 * an Exchange inventory were requested, nothing is left to inventory.
 */
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Data_Store;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    public class Discovery : IDeviceDiscovery
    {
        #region fields

        private readonly IOptions _options;

        private readonly ILogger _logger;

        /// <summary>
        /// The same singleton ActiveDirectoryDiscovery and ExclusionsDiscovery use, so their
        /// additions and exclusion flags are visible here.
        /// </summary>
        private readonly DiscoveredDevicesModel discoveredDevices;

        #endregion

        /// <summary>
        /// Rebuilt from the model on each read, sorted by name, and includes excluded devices,
        /// unlike the list DiscoverDevices counts; an empty model gives a new empty list.
        /// </summary>
        public List<string> Computers
        {
            get
            {
                return GetComputerNameList();
            }
        }

        #region ctor

        public Discovery()
        {
            _logger = Serilogger.Instance;
            _options = Options.Instance;
            discoveredDevices = DiscoveredDevicesModel.Instance;
        }

        #endregion

        public bool DiscoverDevices()
        {
            // Set by any failing step; the method returns its negation, so one failure makes the
            // whole call return false even when devices were found.
            bool doNotProceed = false;

            // File specific computers
            if (!string.IsNullOrEmpty(_options.DeviceFile))
            {
                List<string> computers = new List<string>(); 
                int count;
                // ReadDeviceFile returns false for a missing file, a read error, or a file with
                // only blank and # lines, so all three lead to the error branch.
                if (ReadDeviceFile(_options.DeviceFile, computers, out count))
                {
                    // Check to see if any computers were in the file
                    _logger.LogStatistic("Computers from file", count.ToString());
                    _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", $"{count} computers loaded from file");

                    // Process the discovered devices found in the devices file
                    foreach (string computer in computers)
                    {
                        // Get the host name or fqdn: resolving pings
                        string deviceName = computer;
                        // A name that refers to this machine is replaced by its FQDN when one is
                        // found; otherwise the name is kept as written.
                        if (IpHelper.IsLocal(deviceName))
                        {
                            string fqdn = IpHelper.GetLocalComputerFqdn();
                            if (!string.IsNullOrEmpty(fqdn))
                            {
                                deviceName = fqdn;
                            }
                        }

                        // Entries that do not resolve to an address are dropped without logging,
                        // so the count logged above can exceed the number of devices added.
                        IPAddress ipAddress = IpHelper.ResolveHostToIpAddress(deviceName);
                        if (ipAddress != null)
                        {
                            // If we are pinging the devices file and can't ping it then don't add it to the discovered device list
                            if (_options.AppSetting_PingFileDiscoveredDevices)
                            {
                                if (!IpHelper.CanPingIpAddress(ipAddress))
                                {
                                    continue;
                                }
                            }

                            var device = new DiscoveredDevice()
                            {
                                Name = deviceName,
                                IpAddress = ipAddress,
                                DiscoverySource = DiscoverySourceType.File
                            };

                            discoveredDevices.Add(device);
                        }
                    }
                }
                else
                {
                    _logger.LogMessage(LogTo.File, MessageLevel.Error, "WMI_Inventory", "Unable to read specified computers file");

                    // Output the extended NFO file
                    if (!string.IsNullOrEmpty(_options.BaseFileName))
                    {
                        // Saves the logger's collected messages, including the error just logged,
                        // to the NFO files.
                        SaveNfoFile();
                    }

                    doNotProceed = true;
                }
            }

            // AD specific
            if (_options.DiscoveryFromAd)
            {
                _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", "Discovering devices from domain " + _options.AdDomain);

                try
                {
                    // The directory discovery adds its devices straight into the shared model, so
                    // the count is read back from the model by source rather than returned by the
                    // call.
                    IActiveDirectoryDiscovery ad = new ActiveDirectoryDiscovery();
                    if (ad.GetListOfComputers())
                    {
                        int discoveredCount = discoveredDevices.GetDiscoveredDeviceCount(DiscoverySourceType.AD);
                        _logger.LogStatistic("Computers from Active Directory", discoveredCount.ToString());
                        _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", $"{discoveredCount} computers discovered from Active Directory");
                    }
                    else
                    {
                        _logger.LogMessage(LogTo.File, MessageLevel.Error, "WMI_Inventory", $"Unable to discover from domain {_options.AdDomain}");
                        doNotProceed = true;
                    }
                }
                catch (Exception ex)
                {
                    // GetListOfComputers catches its own errors, so this catch covers failures
                    // outside it, such as in the constructor.
                    _logger.LogMessage(LogTo.File, MessageLevel.Error, "WMI_Inventory", $"Error performing AD Discovery: {ex.Message}");
                    doNotProceed = true;
                }
            }

            // Specified computer name
            if (!string.IsNullOrEmpty(_options.ComputerName))
            {
                string deviceName = _options.ComputerName;
                if (IpHelper.IsLocal(deviceName))
                {
                    string fqdn = IpHelper.GetLocalComputerFqdn();
                    if (!string.IsNullOrEmpty(fqdn))
                    {
                        deviceName = fqdn;
                    }

                    _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", "Discovering individual local computer " + _options.ComputerName);
                }
                else
                {
                    _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", "Discovering individual computer " + _options.ComputerName);
                }

                // Unlike file entries, this name is added without resolving an address or pinging,
                // so the device has no IpAddress set here.
                var device = new DiscoveredDevice()
                {
                    Name = deviceName,
                    DiscoverySource = DiscoverySourceType.Specified
                };

                discoveredDevices.Add(device);
            }

            // IP Range specific
            if (_options.DiscoveryFromIpRange)
            {
                IIPRangeDiscovery ipRange = new IPRangeDiscovery(_options.AppSetting_MaxThreads);
                ipRange.GetIpsInRange(_options.DiscoveryIpRange);
            }

            // Exclude computers from the list
            if (!string.IsNullOrEmpty(_options.ExclusionsFile))
            {
                List<string> computersToExclude = new List<string>();
                int count;
                // A read that throws partway may leave some names in the list, and those are still
                // processed below.
                if (ReadDeviceFile(_options.ExclusionsFile, computersToExclude, out count))
                {
                    // Check to see if any computers were in the file
                    _logger.LogStatistic("Exclusion from file", count.ToString());
                    _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", $"{count} exclusions loaded from file");
                }
                else
                {
                    _logger.LogMessage(LogTo.File, MessageLevel.Error, "WMI_Inventory", "Unable to read specified exclusions file");

                    // Output the extended NFO file
                    if (!string.IsNullOrEmpty(_options.BaseFileName))
                    {
                        SaveNfoFile();
                    }

                    doNotProceed = true;
                }

                if (computersToExclude.Any())
                {
                    ExclusionsDiscovery exclusions = new ExclusionsDiscovery();
                    // Sets ExcludeDevice on matching devices already in the model rather than
                    // removing them, which is why the count below is taken from those flags.
                    exclusions.ProcessExclusions(computersToExclude);
                    // Update the logging to reflect the total excluded
                    var excludedComputerCount =
                        discoveredDevices.DiscoveredDevices.Count(w => w.ExcludeDevice == true);
                    if (excludedComputerCount > 0)
                    {
                        _logger.LogStatistic("Excluded computers", excludedComputerCount.ToString());
                        _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory",
                            $"{excludedComputerCount} computers excluded");
                    }
                }
            }

            // Get all the non-excluded computers ready for inventory
            var computersToInventory = discoveredDevices.DiscoveredDevices
                .Where(w => w.ExcludeDevice == false).OrderBy(o => o.Name);

            // Save AD discovered computers to the datastore
            if (computersToInventory.Any(x => x.DiscoverySource == DiscoverySourceType.AD))
            {
                // computersToInventory is a deferred query, so each Any, Where and Count here and
                // below reruns the filter and sort against the model's current contents. Only
                // non-excluded directory devices reach the data store.
                foreach (var computer in computersToInventory.Where(x => x.DiscoverySource == DiscoverySourceType.AD))
                {
                    DataStore.Instance.AddDiscoveredDevice(computer);
                }
            }

            // Exports and Exchange inventory can run without discovered devices, so an empty list
            // counts as a failure only when neither is requested.
            if (!computersToInventory.Any() && !_options.ExportReports && !_options.ExchangeInventoryRequested)
            {
                _logger.LogMessage(LogTo.File, MessageLevel.Error, "WMI_Inventory", "No computers discovered");
                doNotProceed = true;
            }
            else
            {
                if (_options.InventoryRequested)
                {
                    int discoveredCount = computersToInventory.Count();

                    _logger.LogMessage(LogTo.File, MessageLevel.Verbose, "WMI_Inventory", $"{discoveredCount} computers discovered");
                    _logger.LogStatistic("Computers Discovered", $"{discoveredCount}");
                }
            }

            return !doNotProceed;
        }

        /// <summary>
        /// Appends each trimmed line that is not blank and does not start with # to computers,
        /// skipping names already present by a case-insensitive match, and sets count to the number
        /// added. Returns false with count -1 for a missing file, false with count 0 when reading
        /// throws, and otherwise true only if the list is non-empty. Example: lines "PC01", "#
        /// note", "", " pc01 " give count 1 and true.
        /// </summary>
        private bool ReadDeviceFile(string fileName, List<string> computers, out int count)
        {
            int deviceCount = 0;
            if (!File.Exists(fileName))
            {
                _logger.LogMessage(LogTo.File, MessageLevel.Warning, "WMI_Inventory", "File does not exist: " + fileName);
                count = -1;
                return false;
            }

            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    while (sr.Peek() > -1)
                    {
                        string computerName = sr.ReadLine()?.Trim();

                        // Skip if empty line or commented
                        if (string.IsNullOrEmpty(computerName) || computerName.StartsWith("#"))
                        {
                            continue;
                        }

                        // Skip if the computer is already in the list
                        if (computers.Contains(computerName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                        deviceCount++;

                        computers.Add(computerName);
                    }
                }

                count = deviceCount;

                return computers.Any();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                count = 0;
                return false;
            }
        }

        private List<string> GetComputerNameList()
        {
            if (discoveredDevices == null || !discoveredDevices.DiscoveredDevices.Any())
            {
                return new List<string>();
            }

            return discoveredDevices.DiscoveredDevices.OrderBy(o => o.Name).Select(s => s.Name).ToList();
        }

        /// <summary>
        /// Writes the logger's contents to BaseFileName-NFO.txt, plus BaseFileName-MRNFO.xml when
        /// IncludeMrNfo is set; a save failure is reported on screen instead of being thrown.
        /// </summary>
        private void SaveNfoFile()
        {
            if (string.IsNullOrEmpty(_options.BaseFileName))
            {
                return;
            }

            if (_logger == null)
            {
                return;
            }

            try
            {
                if (_options.IncludeMrNfo)
                {
                    _logger.Save(_options.BaseFileName + "-MRNFO.xml");
                }

                _logger.SaveAsText(_options.BaseFileName + "-NFO.txt");
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.Screen, MessageLevel.Error, "WMI_Inventory", $"Unable to save NFO file: {ex.Message}");
            }
        }

        #region Interface methods

        /// <summary>
        /// Returns a new list holding the model's devices, excluded ones included; changing the
        /// list does not change the model, though the device objects are shared.
        /// </summary>
        public List<DiscoveredDevice> GetDiscoveredDevices()
        {
            return discoveredDevices.DiscoveredDevices.ToList();
        }

        #endregion
    }
}
