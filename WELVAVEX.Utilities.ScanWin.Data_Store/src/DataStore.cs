/*
 * Keeps the scanner's inventory of computers in one XML file and serves it through a lazily
 * created single instance. The file location is worked out once from the options, and the
 * constructor loads the model. Most public methods take the shared sync lock, reload the model if
 * it was unloaded, then edit the in-memory Computers list and set a change flag. SaveDataStore
 * writes the file only when that flag is set, keeps the previous file as .bak and writes an
 * encrypted MD5 beside the new one. LoadDataStore checks that MD5 on the next start. Lookups go
 * through a cascade of name and address matches, which also collapses duplicate entries into one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common;
using WELVAVEX.Utilities.ScanWin.Common.Model;


namespace WELVAVEX.Utilities.ScanWin.Data_Store
{
    public class DataStore : IDataStore
    {
        /// <summary>
        /// Cached full path of the XML file, filled on first read of DATASTORE and reused
        /// afterwards.
        /// </summary>
        private string _datastorePath;
        /// <summary>
        /// Set by every edit and cleared after a save attempt; SaveDataStore and UnloadDataStore
        /// write nothing while it is false.
        /// </summary>
        private bool _datastoreChanged;

        /// <summary>
        /// Creates the single instance on first access; that first access also loads the file
        /// through the private constructor.
        /// </summary>
        public static DataStore Instance
        {
            get
            {
                if (_datastore == null) _datastore = new DataStore();
                return _datastore;
            }
        }

        public string DATASTORE
        {
            // Works the path out only while the cache is empty, so a later change to the options
            // does not move an already resolved store.
            get
            {
                if (string.IsNullOrEmpty(_datastorePath))
                    GetDataStorePath();
                return _datastorePath;
            }
        }

        /// <summary>
        /// Folder that holds the XML file, derived from DATASTORE, so reading it also resolves the
        /// path.
        /// </summary>
        public string DATASTOREFOLDERPATH => Path.GetDirectoryName(DATASTORE);


        private void GetDataStorePath()
        {
            string folder;
            // An empty setting and the literal Default, in any case, both fall back to the
            // automatic location; any other value is used as the folder as given.
            if (string.IsNullOrEmpty(_options.AppSetting_DataStorePath) ||
                _options.AppSetting_DataStorePath.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
            {
                var assemblyFolder = AssemblyHelper.GetExecutingAssemblyPath();
                var programFilesX86Folder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                // An assembly under either Program Files folder keeps its data in the folder that
                // CommonHelpers returns; from anywhere else the file sits beside the executable.
                if (assemblyFolder.StartsWith(programFilesX86Folder, StringComparison.InvariantCultureIgnoreCase) || assemblyFolder.StartsWith(programFilesFolder, StringComparison.InvariantCultureIgnoreCase))
                {
                    var programDataFolder = CommonHelpers.GetScanWinProgramDataFolder();
                    if (!Directory.Exists(programDataFolder)) Directory.CreateDirectory(programDataFolder);
                    try
                    {
                        // Add Security for Access Rule
                        var dInfo = new DirectoryInfo(programDataFolder);
                        var dSecurity = dInfo.GetAccessControl();
                        // Grants the built-in Users group full control on the folder, inherited by
                        // its files and subfolders; NoPropagateInherit limits the inheritance to
                        // immediate children.
                        var accessRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                        dSecurity.AddAccessRule(accessRule);
                        // Any failure while changing the access rules is swallowed and the folder
                        // is still used as is.
                        dInfo.SetAccessControl(dSecurity);
                    }
                    catch
                    {
                        // ignored
                    }

                    folder = programDataFolder;
                }
                else
                {
                    folder = assemblyFolder;
                }
            }
            else
            {
                folder = _options.AppSetting_DataStorePath;
            }
            // With per-computer stores on, a machine named PC01 gets folder\PC01.xml; otherwise
            // every machine using the folder shares folder\DataStore.xml.
            if (_options.AppSetting_PerComputerDataStore)
            {
                var thisPCDataStore = $"{Environment.MachineName}.xml";
                _datastorePath = Path.Combine(folder, thisPCDataStore);
            }
            else
            {
                _datastorePath = Path.Combine(folder, "DataStore.xml");
            }
            
        }

        private readonly IOptions _options;
        private static DataStore _datastore;
        private readonly ILogger _logger;
        private DataStoreModel _dataStoreInstance;

        public DataStoreModel DataStoreInstance
        {
            get
            {
                return _dataStoreInstance;
            }
        }

        public List<Computer> Computers => DataStoreInstance.Computers;

        public List<DataStoreLogItem> Log => DataStoreInstance.Log;

        /// <summary>
        /// Lock shared by the loading, saving and lookup methods; C# locks are re-entrant, so the
        /// nested calls between these methods on one thread do not deadlock.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// Fixed when the singleton is built, so every Active Directory device recorded in this run
        /// gets the same query date.
        /// </summary>
        private readonly DateTime _startDate = DateTime.UtcNow;

        #region constructor

        private DataStore()
        {
            _options = Options.Instance;
            _logger = Serilogger.Instance;
            // Loading here also resolves DATASTORE, which fills _datastorePath before
            // ValidateDataStorePath reads it.
            LoadDataStore();
            // Clears any flag raised while loading, including the one set by recovery from the
            // .bak file, so a new instance starts with no pending changes.
            _datastoreChanged = false;
        }

        #endregion constructor

        #region LoadDataStore

        private void LoadDataStore()
        {
            lock (sync)
            {
                // Starts from an empty model so that every failure path below still leaves a
                // usable instance.
                _dataStoreInstance = new DataStoreModel();
                if (File.Exists(DATASTORE))
                {
                    try
                    {
                        _logger.LogMessage(LogTo.Both, MessageLevel.Debug, "WMI_Inventory", $"Loading Data Store: {DATASTORE}");

                        try
                        {
                            _dataStoreInstance = XmlHelper.ReadFromXmlFile<DataStoreModel>(DATASTORE);
                        }
                        catch (InvalidOperationException)
                        {
                            // An InvalidOperationException is taken to mean the older layout, a
                            // bare list of computers; its Created and Updated stamps are set to
                            // now.
                            _logger.LogMessage(LogTo.Both, MessageLevel.Warning, "WMI_Inventory", "Error Loading Data Store - attempting to load old format.");
                            _dataStoreInstance.Computers = XmlHelper.ReadFromXmlFile<List<Computer>>(DATASTORE);
                            _dataStoreInstance.Created = DateTime.UtcNow;
                            _dataStoreInstance.Updated = DateTime.UtcNow;
                        }

                       
                        // The checksum file is the XML file name with .md5 appended, for example
                        // DataStore.xml.md5, while the backups use ChangeExtension and become
                        // DataStore.bak and DataStore.bad.
                        if (File.Exists(DATASTORE + ".md5"))
                        {
                            var checksumFromTask = FileHelpers.CalculateFileMd5(DATASTORE);
                            var checkSumFromFile = File.ReadAllText(DATASTORE + ".md5");
                            try
                            {
                                // If decryption fails, the raw file text is compared as it is.
                                checkSumFromFile = EncryptionHelper.DecryptString(checkSumFromFile);
                            }
                            catch
                            {
                                // ignored
                            }
                            // On a mismatch the note is recorded in the store's own log and the
                            // store is saved at once, which also rewrites the checksum to match
                            // the current content.
                            if (!string.Equals(checksumFromTask, checkSumFromFile))
                            {
                                _dataStoreInstance.Log.Add(new DataStoreLogItem
                                {
                                    TimeStamp = DateTime.UtcNow,
                                    Message = "Data Store checksum does not match checksum file."
                                });

                                _datastoreChanged = true;
                                SaveDataStore();
                            }
                        }
                        else
                        {
                            _dataStoreInstance.Log.Add(new DataStoreLogItem
                            {
                                TimeStamp = DateTime.UtcNow,
                                Message = "Data Store checksum file is not present."
                            });
                        }
                       
                        return;
                    }
                    catch (Exception e)
                    {
                        // Any error from either read format or from the checksum step ends here:
                        // the unreadable file is renamed to .bad and DataStore.bak is tried in its
                        // place.
                        _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", $"Error loading Data Store: {e.Message}");
                        if (File.Exists(DATASTORE))
                            ChangeFileName(DATASTORE, Path.ChangeExtension(DATASTORE, "bad"));
                        try
                        {
                            var backupfilename = Path.ChangeExtension(DATASTORE, "bak");
                            if (File.Exists(backupfilename))
                            {
                                _dataStoreInstance = XmlHelper.ReadFromXmlFile<DataStoreModel>(backupfilename);
                                // Marks a store recovered from backup as changed, so a later save
                                // writes it back under the normal file name.
                                _datastoreChanged = true;
                                _logger.LogMessage(LogTo.Both, MessageLevel.Debug, "WMI_Inventory", "Loaded Data Store from backup.");
                            }
                            else
                            {
                                _logger.LogMessage(LogTo.File, MessageLevel.Debug, "WMI_Inventory", $"Creating new Data Store.");
                            }
                        }
                        catch
                        {
                            _logger.LogMessage(LogTo.File, MessageLevel.Debug, "WMI_Inventory", $"Creating new Data Store.");
                        }
                        return;
                    }
                }
                // Create New Data Store
                _dataStoreInstance.Created = DateTime.UtcNow;
                _logger.LogMessage(LogTo.File, MessageLevel.Debug, "WMI_Inventory", "Data Store does not exist, creating new Data Store.");
            }
        }

        #endregion LoadDataStore

        #region UnloadDataStore

        /// <summary>
        /// After this call, the methods that check for a null model reload the file on their next
        /// use.
        /// </summary>
        public void UnloadDataStore(bool saveIfChanges)
        {
            lock (sync)
            {
                if (_dataStoreInstance != null)
                    if (saveIfChanges && _datastoreChanged)
                        SaveDataStore();
                _dataStoreInstance = null;
            }
        }

        #endregion UnloadDataStore

        #region ReloadDataStore

        /// <summary>
        /// Saves first only when asked and changes are pending; otherwise unsaved edits are dropped
        /// and the file is read again.
        /// </summary>
        public void ReloadDataStore(bool saveIfChanges)
        {
            if (_dataStoreInstance != null)
                if (saveIfChanges && _datastoreChanged)
                    SaveDataStore();
            LoadDataStore();
        }

        #endregion ReloadDataStore

        #region SaveDataStore

        public void SaveDataStore()
        {
            lock (sync)
            {
                // A clean or unloaded store is a no-op, so calling this repeatedly costs nothing.
                if (_dataStoreInstance != null && _datastoreChanged)
                {
                    _logger.LogMessage(LogTo.Both, MessageLevel.Debug, "WMI_Inventory", $"Saving to Data Store: {DATASTORE}");
                    _dataStoreInstance.Updated = DateTime.UtcNow;
                    try
                    {
                        // Moves the current file to .bak before writing, so a failed write still
                        // leaves the previous version where LoadDataStore looks for a backup.
                        ChangeFileName(DATASTORE, Path.ChangeExtension(DATASTORE, "bak"));
                        XmlHelper.WriteToXmlFile(DATASTORE, DataStoreInstance, false);

                        // The MD5 is computed from the file just written, not from memory, so it
                        // matches exactly what LoadDataStore will later hash.
                        var checksum = FileHelpers.CalculateFileMd5(DATASTORE);
                        File.WriteAllText(DATASTORE + ".md5", EncryptionHelper.EncryptString(checksum));
                    }
                    catch (Exception e)
                    {
                        _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory",
                            $"Error Saving to Data Store: {e.Message}");
                    }
                    // Cleared even after a failed save, so the same changes are not retried until
                    // another edit marks the store again.
                    _datastoreChanged = false;
                }
            }
        }

        #endregion SaveDataStore

        #region ChangeFileName

        private void ChangeFileName(string filename, string newFilename)
        {
            try
            {
                if (!File.Exists(filename)) return;
                // The existing target is deleted first, because File.Move throws when the
                // destination already exists; a missing source file returns without doing
                // anything.
                if (File.Exists(newFilename))
                    File.Delete(newFilename);
                File.Move(filename, newFilename);
            }
            catch (Exception e)
            {
                _logger.LogMessage(LogTo.Both, MessageLevel.Error, "WMI_Inventory", $"Error Renaming Data Store file: {e.Message}");
            }
        }

        #endregion ChangeFileName

        #region Methods

        public void AddComputer(Computer computer)
        {
            lock (sync)
            {
                // The flag is set before the lookup, so the store counts as changed even when the
                // computer was already present.
                _datastoreChanged = true;
                if (_dataStoreInstance == null) LoadDataStore();
                var existingComputer = GetComputer(computer);
                // The != check is a reference comparison unless Computer defines its own operator.
                // Passing the stored object back adds nothing. Passing a different object that
                // matches stored entry A removes A and appends the new object in its place.
                if (existingComputer == null || computer != existingComputer)
                {
                    if (existingComputer != null)
                    {
                        RemoveComputer(existingComputer);
                    }

                    Computers.Add(computer);
                }
            }
        }

        public void AddDiscoveredDevice(DiscoveredDevice discoveredDevice)
        {
            // Builds a probe from the discovery data; when the probe matches a stored entry, that
            // stored object is updated in place instead, keeping its scan history.
            var newComputer = new Computer
            {
                DiscoveryName = discoveredDevice.Name,
                ConnectedIpAddress = discoveredDevice.IpAddress?.ToString(),
                DiscoverySource = discoveredDevice.DiscoverySource
            };
            var existingComputer = GetComputer(newComputer);
            if (existingComputer != null)
            {
                newComputer = existingComputer;
                newComputer.DiscoveryName = discoveredDevice.Name;
                newComputer.ConnectedIpAddress = discoveredDevice.IpAddress?.ToString();
                newComputer.DiscoverySource = discoveredDevice.DiscoverySource;
            }
            // Empty discovery values never overwrite hardware details already stored.
            if (!string.IsNullOrEmpty(discoveredDevice.DnsDomain))
            {
                newComputer.Hardware.Domain = discoveredDevice.DnsDomain;
            }

            if (!string.IsNullOrEmpty(discoveredDevice.OperatingSystem))
            {
                newComputer.Hardware.OperatingSystem = discoveredDevice.OperatingSystem;
            }

            if (!string.IsNullOrEmpty(discoveredDevice.OperatingSystemVersion))
            {
                newComputer.Hardware.OsVersion = discoveredDevice.OperatingSystemVersion;
            }

            if (!string.IsNullOrEmpty(discoveredDevice.OperatingSystemServicePack))
            {
                newComputer.Hardware.ServicePack = discoveredDevice.OperatingSystemServicePack;
            }
             
            if (discoveredDevice.LastLogonDate != null)
                newComputer.Hardware.LastSeenDate = discoveredDevice.LastLogonDate;

            if (discoveredDevice.DiscoverySource == DiscoverySourceType.ActiveDirectory)
            {
                newComputer.ActiveDirectory.CreatedDate = discoveredDevice.CreatedDate;
                newComputer.ActiveDirectory.Description = discoveredDevice.Description;
                newComputer.ActiveDirectory.DistinguishedName = discoveredDevice.DistinguishedName;
                newComputer.ActiveDirectory.IsEnabled = discoveredDevice.IsEnabled;
                newComputer.ActiveDirectory.LastLogonDate = discoveredDevice.LastLogonDate;
                newComputer.ActiveDirectory.Location = discoveredDevice.Location;
                // The Active Directory block is filled only for devices from that source, stamped
                // with the run's start time.
                newComputer.ActiveDirectory.QueryDate = _startDate;
            }

            // For an updated existing entry, AddComputer finds the same object and leaves the list
            // unchanged.
            AddComputer(newComputer);
        }

        public void RemoveComputer(Computer computer)
        {
            lock (sync)
            {
                if (computer == null) return;
                if (_dataStoreInstance == null) LoadDataStore();
                Computers.Remove(computer);
                _datastoreChanged = true;
            }
        }

        public void RemoveComputers(IEnumerable<Computer> computers)
        {
            lock (sync)
            {
                if (computers == null) return;
                if (_dataStoreInstance == null) LoadDataStore();
                // Entries are matched with Contains on the given sequence, which uses each
                // element's Equals.
                Computers.RemoveAll(i => computers.Contains(i));
                _datastoreChanged = true;
            }
        }

        public Computer GetComputer(Computer computer)
        {
            lock (sync)
            {
                if (computer == null) return null;
                if (_dataStoreInstance == null) LoadDataStore();
                // An empty list returns null without running any match rule.
                if (!Computers.Any()) return null;
                return GetComputerFromWMI(computer);
            }
        }


        public Computer GetComputer(string nameFromDiscovery, string nameFromWmi, string connectedIpAddress)
        {
            lock (sync)
            {
                // The IP address alone is not enough: at least one name is required to search.
                if (string.IsNullOrEmpty(nameFromDiscovery) && string.IsNullOrEmpty(nameFromWmi)) return null;

                var computer = new Computer
                {
                    DiscoveryName = nameFromDiscovery,
                    NameFromWMI = nameFromWmi,
                    ConnectedIpAddress = connectedIpAddress
                };

                return GetComputer(computer);
            }


        }

        /// <summary>
        /// Copies the error state, scan times and discovery name onto the target. A blank IP leaves
        /// the target's stored address unchanged, while DiscoveryName is copied even when empty.
        /// </summary>
        public Computer MergeComputerHeader(Computer fromComputer, Computer toComputer)
        {

            toComputer.ErrorOccurred = fromComputer.ErrorOccurred;
            toComputer.ErrorMessage = fromComputer.ErrorMessage;
            toComputer.ScanStart = fromComputer.ScanStart;
            toComputer.ScanFinish = fromComputer.ScanFinish;
            if (!string.IsNullOrEmpty(fromComputer.ConnectedIpAddress))
            {
                toComputer.ConnectedIpAddress = fromComputer.ConnectedIpAddress;
            }
            toComputer.DiscoveryName = fromComputer.DiscoveryName;
            _datastoreChanged = true;
            return toComputer;
        }

        #endregion Methods

        #region Supporting Methods

        private Computer GetComputerFromWMI(Computer computer)
        {
            lock (sync)
            {
                // Holds a deferred query, so each Any or Count below runs it again against the
                // current list. Each rule runs only when the earlier ones found nothing.
                IEnumerable<Computer> computers = null;
                if (_dataStoreInstance == null) LoadDataStore();
                if (!Computers.Any()) return null;
                var isLocalHost = computer.DiscoveryName != null && computer.DiscoveryName.IsLocalHostString();

                // an-ideal first, this will only be the case if we have stored information for this computer match up
                // I would expect that if we have more than one on a subsequent scan it is caused by a parsing
                // error or a full replacement of the Data_Store
                if (!string.IsNullOrEmpty(computer.NameFromWMI))
                    computers = (from w in Computers where !string.IsNullOrEmpty(w.NameFromWMI) && w.NameFromWMI.Equals(computer.NameFromWMI, StringComparison.InvariantCultureIgnoreCase) select w);

                // not found in store with WMI name, search based on discovery Name
                if (computers == null || !computers.Any())
                    if (!string.IsNullOrEmpty(computer.NameFromWMI))
                        computers = (from w in Computers where !string.IsNullOrEmpty(w.DiscoveryName) && string.IsNullOrEmpty(w.NameFromWMI) && w.DiscoveryName.HostFromFqdn().Equals(computer.NameFromWMI, StringComparison.InvariantCultureIgnoreCase) select w);

                // Rule three covers the reverse case: a probe with only a discovery name takes its
                // HostFromFqdn form and compares it with stored WMI names.
                if (computers == null || !computers.Any())
                    if (!string.IsNullOrEmpty(computer.DiscoveryName) && string.IsNullOrEmpty(computer.NameFromWMI))
                        computers = (from w in Computers where !string.IsNullOrEmpty(w.NameFromWMI) && w.NameFromWMI.Equals(computer.DiscoveryName.HostFromFqdn(), StringComparison.InvariantCultureIgnoreCase) select w);

                // does it exist with matching wmi and discovery names
                if (computers == null || !computers.Any())
                    if (!string.IsNullOrEmpty(computer.DiscoveryName) && !string.IsNullOrEmpty(computer.NameFromWMI))
                        computers = (from w in Computers where !string.IsNullOrEmpty(w.DiscoveryName) && string.IsNullOrEmpty(w.NameFromWMI) && w.DiscoveryName.Equals(computer.DiscoveryName, StringComparison.InvariantCultureIgnoreCase) select w);

                // Couldn't find a perfect match, begin to degrade the parameters used
                if (computers == null || !computers.Any())
                    if (!string.IsNullOrEmpty(computer.DiscoveryName) && string.IsNullOrEmpty(computer.NameFromWMI) && !string.IsNullOrEmpty(computer.ConnectedIpAddress) && !(computer.ConnectedIpAddress == "127.0.0.1"))
                        computers = (from w in Computers where !string.IsNullOrEmpty(w.DiscoveryName) && w.DiscoveryName.Equals(computer.DiscoveryName, StringComparison.InvariantCultureIgnoreCase) && w.ConnectedIpAddress != null && w.ConnectedIpAddress.Equals(computer.ConnectedIpAddress, StringComparison.InvariantCultureIgnoreCase) select w);

                //  not localhost and have a discovery name, and don't have a nameFromWMI....
                if (computers == null || !computers.Any())
                    if (!string.IsNullOrEmpty(computer.DiscoveryName) && string.IsNullOrEmpty(computer.NameFromWMI) && !isLocalHost)
                        computers = (from w in Computers where !string.IsNullOrEmpty(w.DiscoveryName) && w.DiscoveryName.Equals(computer.DiscoveryName, StringComparison.InvariantCultureIgnoreCase) select w);

                // ok it must be localhost or someone used 127.0.0.1, let's be far less matching about conditions
                if ((computers == null || !computers.Any()) && !string.IsNullOrEmpty(computer.DiscoveryName) && isLocalHost && string.IsNullOrEmpty(computer.NameFromWMI))
                    computers = (from w in Computers where !string.IsNullOrEmpty(w.DiscoveryName) && w.DiscoveryName.Equals(computer.DiscoveryName, StringComparison.InvariantCultureIgnoreCase) && string.IsNullOrEmpty(w.NameFromWMI) select w);

                if (computers != null && computers.Any())
                {
                    // Descending order puts the newest LastSuccessfulScan first; null dates sort
                    // lowest, so never-scanned entries are picked last.
                    var foundComputer = computers.OrderByDescending(o => o.LastSuccessfulScan).FirstOrDefault();
                    // When a rule matched several entries, all of them are removed and only the
                    // chosen one is added back, so the duplicates collapse into one.
                    if (computers.Count() > 1)
                    {
                        RemoveComputers(computers);
                        AddComputer(foundComputer);
                    }

                    return foundComputer;
                }

                return null;
            }
        }

        #region Clean Data Store

        public int RemoveNonScannedComputers()
        {
            lock (sync)
            {
                if (_dataStoreInstance == null) LoadDataStore();
                // Removes entries that lack a successful scan, a WMI name or a discovery name.
                // ToList fixes the set, so the returned count equals what was removed.
                var nonScannedComputers = Computers.Where(w => w.LastSuccessfulScan == null || string.IsNullOrEmpty(w.NameFromWMI) || string.IsNullOrEmpty(w.DiscoveryName)).ToList();
                if (nonScannedComputers != null && nonScannedComputers.Any())
                {
                    var deleted = nonScannedComputers.Count();
                    RemoveComputers(nonScannedComputers);
                    return deleted;
                }

                return 0;
            }
        }

        public int RemoveOldComputers(int days)
        {
            lock (sync)
            {
                // Zero or negative days removes nothing and returns 0.
                if (days <= 0) return 0;
                if (_dataStoreInstance == null) LoadDataStore();
                // With days = 30, any entry whose date is more than 30 days before now (UTC) is
                // removed.
                var olderThanDate = DateTime.UtcNow.AddDays(days*-1);
                // Falls back to the Exchange scan date when the entry has never been scanned
                // successfully; if the compared date is null, the comparison is false and the
                // entry stays.
                var oldComputers = Computers.Where(w => (w.LastSuccessfulScan ?? w.ExchangeInstance.ScanDate) < olderThanDate);
                if (oldComputers != null && oldComputers.Any())
                {
                    var deleted = oldComputers.Count();
                    RemoveComputers(oldComputers);
                    return deleted;
                }

                return 0;
            }
        }

        #endregion Clean Data Store

        public bool ValidateDataStorePath()
        {
            // Checks only that the folder exists, not the file itself.
            return Directory.Exists(Path.GetDirectoryName(_datastorePath));
        }

        public void AddDataStoreLog(DataStoreLogItem logItem)
        {
            // Skips an item whose timestamp and message both equal an existing entry. The store is
            // not marked changed here, so the item is written only with the next save that
            // something else triggers.
            if (!DataStoreInstance.Log.Where(w => w.TimeStamp == logItem.TimeStamp && w.Message == logItem.Message).Any() )
                DataStoreInstance.Log.Add(logItem);
        }

        #endregion Supporting Methods
    }
}
