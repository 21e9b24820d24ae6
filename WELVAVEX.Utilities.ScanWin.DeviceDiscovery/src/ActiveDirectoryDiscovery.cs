/*
 * Queries the directory named in the options for computer objects, turns each result it keeps into
 * a DiscoveredDevice added to the shared DiscoveredDevicesModel singleton, and writes the sorted
 * names to a text file in the data store folder. GetListOfComputers first calls GetFQDN, which
 * reads defaultNamingContext from rootDSE and turns it into a dotted DNS suffix appended to each
 * name. Every DirectoryEntry comes from GetDirectoryEntry or GetRootDSE, which set the configured
 * user name and password only when a user name is given. Results are dropped when they are managed
 * service accounts or, if a maximum age is configured, when their last logon is unknown or too
 * old. The ExtensionMethods helpers read the first value of a named property and return null when
 * the result lacks it.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.Logger.Enums;
using WELVAVEX.Common.Logger.Serilog;
using WELVAVEX.Common.Utilities.Helpers;
using WELVAVEX.Utilities.ScanWin.Common.Model;
using WELVAVEX.Utilities.ScanWin.Data_Store;

namespace WELVAVEX.Utilities.ScanWin.DeviceDiscovery
{
    // Ref: AD User Account Control flags (UAC)
    // Ref: https://msdn.microsoft.com/en-us/library/windows/desktop/ms680832(v=vs.85).aspx
    // Ref: https://support.microsoft.com/en-us/kb/305144

    public class ActiveDirectoryDiscovery : IActiveDirectoryDiscovery
    {
        #region fields

        /// <summary>
        /// Read on each call rather than copied, so the domain, credentials and maximum age in use
        /// are whatever the Options singleton holds at that moment.
        /// </summary>
        private readonly IOptions _options;

        /// <summary>
        /// Static, so the path is worked out once per process and shared by every instance; filled
        /// lazily by ADCOMPUTERSFILE.
        /// </summary>
        private static string adcomputersfile;

        private readonly ILogger _logger;

        /// <summary>
        /// Names gathered during one GetListOfComputers run, used only to write the output file;
        /// replaced with a new empty list at the end of each run, on success and on error.
        /// </summary>
        private List<string> _computers;

        /// <summary>
        /// The same singleton Discovery reads, so devices added here are seen by the rest of
        /// discovery without being returned from this class.
        /// </summary>
        private readonly DiscoveredDevicesModel discoveredDevicesModel = DiscoveredDevicesModel.Instance;

        #endregion

        #region properties

        private string _domainUrl => "LDAP://" + _options.AdDomain;

        public static string ADCOMPUTERSFILE
        {
            get
            {
                // The DataStore singleton is only consulted the first time the path is needed;
                // later reads return the cached value.
                if (string.IsNullOrEmpty(adcomputersfile))
                {
                    adcomputersfile = Path.Combine(DataStore.Instance.DATASTOREFOLDERPATH, "AD_Computers.txt");
                }

                return adcomputersfile;
            }
        }

        /// <summary>
        /// True when no user name is configured; then Username and Password stay unset on every
        /// entry and the bind uses the running account's credentials.
        /// </summary>
        private bool TrustedAuth => string.IsNullOrEmpty(_options.UserName);

        #endregion

        public ActiveDirectoryDiscovery()
        {
            _options = Options.Instance;
            _logger = Serilogger.Instance;
            _computers = new List<string>();
        }

        /// <summary>
        /// Binds to rootDSE and reads defaultNamingContext to check that the domain and credentials
        /// work; any exception, including a failed bind, becomes a false result with the exception
        /// text in message.
        /// </summary>
        private bool TestAuthentication(out string message)
        {
            try
            {
                DirectoryEntry directoryEntry = GetDirectoryEntry("/rootDSE");
                if (directoryEntry.Properties["defaultNamingContext"][0] == null)
                {
                    message = "Test Authentication Failed: Unable to retrieve default naming context";
                    return false;
                }
            }
            catch (Exception e)
            {
                message = "Test Authentication Failed: " + e.Message;
                return false;
            }

            message = "Test Authentication Success.";
            return true;
        }

        /// <summary>
        /// A comma in AdDomain marks it as a distinguished name, so rootDSE is read from the host
        /// that GetDomainFromDn returns instead of from under that name; a plain domain name goes
        /// through GetDirectoryEntry. Both branches apply the same credential rule.
        /// </summary>
        private DirectoryEntry GetRootDSE()
        {
            if (_options.AdDomain.Contains(","))
            {
                DirectoryEntry rootDSE = new DirectoryEntry("LDAP://" + _options.AdDomain.GetDomainFromDn() + "/rootDSE");
                if (!TrustedAuth)
                {
                    rootDSE.Username = _options.UserName;
                    rootDSE.Password = _options.Password;
                }

                return rootDSE;
            }

            return GetDirectoryEntry("/rootDSE");
        }

        private DirectoryEntry GetDirectoryEntry()
        {
            return GetDirectoryEntry(string.Empty);
        }

        private DirectoryEntry GetDirectoryEntry(string path)
        {
            if (!string.IsNullOrEmpty(path) && !path.StartsWith("/"))
            {
                path = "/" + path;
            }

            DirectoryEntry newDirectoryEntry = new DirectoryEntry(_domainUrl + path);

            if (!TrustedAuth)
            {
                newDirectoryEntry.Username = _options.UserName;
                newDirectoryEntry.Password = _options.Password;
            }

            return newDirectoryEntry;
        }

        /// <summary>
        /// Returns false, after logging, when any step throws, including the search and the file
        /// write; devices already added to the model before the failure stay there. An empty FQDN
        /// is not an error: names are then used without a suffix.
        /// </summary>
        public bool GetListOfComputers()
        {
            bool haveFQDN = false;
            string computerFQDN;

            try
            {
                computerFQDN = GetFQDN();
                haveFQDN = !string.IsNullOrEmpty(computerFQDN);

                // The file is only rewritten after the whole search succeeds, so deleting it here
                // means a failed run leaves no file rather than the previous run's list.
                if (File.Exists(ADCOMPUTERSFILE))
                {
                    File.Delete(ADCOMPUTERSFILE);
                }

                using (DirectoryEntry searchRoot = GetDirectoryEntry())
                using (DirectorySearcher ds = new DirectorySearcher(searchRoot))
                {
                    // A page size above zero turns on paged results, so FindAll returns every
                    // matching computer instead of stopping at the server's size limit.
                    ds.PageSize = 1000;

                    const string filter = "(objectclass=computer)";
                    ds.Filter = filter;

                    // Properties to return when performing the search.
                    // NOTE: If you are using a property that doesn't exist in Active Directory
                    // then the entire search will fail.
                    ds.PropertiesToLoad.Add("name");
                    ds.PropertiesToLoad.Add("lastLogonTimestamp");
                    ds.PropertiesToLoad.Add("description");
                    ds.PropertiesToLoad.Add("operatingSystem");
                    ds.PropertiesToLoad.Add("distinguishedName");
                    ds.PropertiesToLoad.Add("userAccountControl");
                    ds.PropertiesToLoad.Add("operatingSystemVersion");
                    ds.PropertiesToLoad.Add("operatingSystemServicePack");
                    ds.PropertiesToLoad.Add("whenCreated");
                    ds.PropertiesToLoad.Add("Location");
                    ds.PropertiesToLoad.Add("objectClass");

                    using SearchResultCollection results = ds.FindAll();

                    // Taken once so every device is aged against the same moment, in local time
                    // like the converted logon times.
                    DateTime currentDateTime = DateTime.Now;

                    foreach (SearchResult result in results)
                    {
                        var discoveredDevice = new DiscoveredDevice()
                        {
                            DiscoverySource = DiscoverySourceType.AD
                        };

                        string samAccount=String.Empty;
                        DateTime? convertedLastLogon = null;

                        // Try and skip over MSA or gMSA objects
                        // https://blogs.technet.microsoft.com/askds/2012/09/04/managed-service-accounts-understanding-implementing-best-practices-and-troubleshooting-group-managed-service-accounts/
                        if (result.Properties.Contains("objectClass") && (result.Properties["objectClass"].Contains("msDS-GroupManagedServiceAccount") || result.Properties["objectClass"].Contains("msDS-ManagedServiceAccount")))
                        {
                            continue;
                        }

                        // lastlogon is an 8 byte integer that represents the 100 nanosecond intervals since January 1, 1601
                        if (result.Properties.Contains("lastLogonTimestamp"))
                        {
                            // Contains was checked just above, so the helper returns a value and
                            // .Value does not throw here.
                            long lastLogon = result.GetInt64Property("lastLogonTimestamp").Value;

                            // convert to a c# datetime
                            convertedLastLogon = DateTime.FromFileTime(lastLogon);
                            discoveredDevice.LastLogonDate = convertedLastLogon;
                        }

                        // If there's an AD Max Age specified then filter the list appropriately
                        if (_options.AppSetting_AdMaxAge > 0)
                        {
                            // The -1 value marks a device with no lastLogonTimestamp, which is
                            // then skipped. Example: with a maximum age of 30, a device last seen
                            // 29.5 days ago is kept and one seen exactly 30.0 days ago is dropped,
                            // because the test uses >=. A maximum age of zero or less skips this
                            // block, so devices without a logon time are kept.
                            double daysSinceLogon = -1;
                            if (convertedLastLogon.HasValue)
                            {
                                daysSinceLogon = (currentDateTime - convertedLastLogon.Value).TotalDays;
                            }

                            // If we don't have the logon date or if the device is over the AD Max Age then skip this device
                            if (daysSinceLogon == -1 || daysSinceLogon >= _options.AppSetting_AdMaxAge)
                            {
                                continue;
                            }
                        }

                        // The short computer name; it becomes both the device name and the entry
                        // written to the file.
                        samAccount = result.GetStringProperty("name");
                        
                        // Example: name PC01 with FQDN corp.example.com gives
                        // PC01.corp.example.com in both the model and the file.
                        if (haveFQDN)
                        {
                            // Have to add the . after the fqdn
                            samAccount = samAccount + "." + computerFQDN;
                            discoveredDevice.Name = samAccount;
                            discoveredDevice.DnsDomain = computerFQDN;
                        }
                        else
                        {
                            discoveredDevice.Name = samAccount;
                        }

                        discoveredDevice.OperatingSystem = result.GetStringProperty("operatingSystem");
                        
                        // Property lookups on a SearchResult ignore case, so these mixed-case
                        // names still match the attributes loaded in lower camel case above.
                        discoveredDevice.OperatingSystemVersion = result.GetStringProperty("OperatingSystemVersion");
                        discoveredDevice.OperatingSystemServicePack = result.GetStringProperty("OperatingSystemServicePack");
                        // The first value is unboxed straight to DateTime.
                        discoveredDevice.CreatedDate = result.GetDateTimeProperty("WhenCreated");
                        discoveredDevice.Location = result.GetStringProperty("Location");
                        discoveredDevice.Description = result.GetStringProperty("description");
                        discoveredDevice.DistinguishedName = result.GetStringProperty("distinguishedName");

                        // Check to see if the device is enabled or disabled
                        // Ref: http://support.microsoft.com/kb/305144 - How To Use the UserAccountControl Flags to Manipulate User Account Properties
                        if (result.Properties.Contains("userAccountControl"))
                        {
                            int? userAccountControlValue = result.GetIntegerProperty("userAccountControl");

                            if (userAccountControlValue.HasValue)
                            {
                                var userAccountControl = (UserAccountControl)userAccountControlValue;

                                // Only the ACCOUNTDISABLE bit is tested. Example: 4098
                                // (WORKSTATION_TRUST_ACCOUNT 4096 plus ACCOUNTDISABLE 2) gives
                                // IsEnabled false, while 4096 alone gives true. Without the
                                // attribute, IsEnabled keeps its default.
                                bool isEnabled = !(userAccountControl.HasFlag(UserAccountControl.ACCOUNTDISABLE));
                                discoveredDevice.IsEnabled = isEnabled;
                            }
                        }

                        // samAccount already carries the suffix when one was found, so the file
                        // lists the same names as the model.
                        _computers.Add(samAccount);

                        // Add to the discovered devices model so we get easier access to the data
                        discoveredDevicesModel.Add(discoveredDevice);
                    }
                }

                // Output the list of computers to file so they can be used if AD is not available later
                using (StreamWriter writer = new StreamWriter(ADCOMPUTERSFILE))
                {
                    // Header lines start with #, which ReadDeviceFile in Discovery skips, so the
                    // file keeps the comment convention of a device list.
                    writer.WriteLine("# Active Directory Discovered Devices");
                    writer.WriteLine($"# Devices that have logged on within the last {_options.AppSetting_AdMaxAge} days");
                    writer.WriteLine($"# {_computers.Count} computers discovered");

                    if (_computers.Any())
                    {
                        // Sorted with the default culture-aware string comparison, so the file
                        // order does not depend on the order the directory returned.
                        foreach (string computer in _computers.OrderBy(o => o))
                        {
                            writer.WriteLine(computer);
                        }
                    }

                    writer.Flush();
                }
            }
            catch (Exception e)
            {
                // Line breaks in the exception text are replaced by spaces so the log entry stays
                // on one line.
                _logger.LogMessage(LogTo.File, MessageLevel.Error, "DiscoverAD", $"Error: {e.Message.Replace("\r\n", " ")}");

                _computers = new List<string>();
                return false;
            }

            // Cleared, here and on error, so a second call on the same instance does not write the
            // earlier names again.
            _computers = new List<string>(); 
            return true;
        }

        /// <summary>
        /// Turns defaultNamingContext into a dotted DNS suffix: DC=corp,DC=example,DC=com becomes
        /// corp.example.com. Any failure, including a failed bind or a missing attribute whose
        /// Value is null, is logged and gives an empty string, which GetListOfComputers treats as
        /// no suffix.
        /// </summary>
        public string GetFQDN()
        {
            string fqdn = string.Empty;
            try
            {
                using (DirectoryEntry rootDSE = GetRootDSE())
                {
                    string defaultNamingContext = rootDSE.Properties["defaultNamingContext"].Value.ToString();

                    if (!string.IsNullOrEmpty(defaultNamingContext))
                    {
                        fqdn = defaultNamingContext.Replace("DC=", "");
                        fqdn = fqdn.Replace(",", ".");
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogMessage(LogTo.File, MessageLevel.Error, "DiscoverAD", $"Error running GetFQDN(): {ex.Message.Replace("\r\n", " ")}");
            }

            return fqdn;
        }

        // Ref: http://support.microsoft.com/kb/305144 - useraccountcontrol flag values
        [Flags]
        public enum UserAccountControl : int
        {
            SCRIPT                           = 0x0001, // 1
            /// <summary>
            /// The only flag GetListOfComputers reads, to set IsEnabled.
            /// </summary>
            ACCOUNTDISABLE                   = 0x0002, // 2
            HOMEDIR_REQUIRED                 = 0x0008, // 8
            LOCKOUT                          = 0x0010, // 16
            PASSWD_NOTREQD                   = 0x0020, // 32
            PASSWD_CANT_CHANGE               = 0x0040, // 64
            ENCRYPTED_TEXT_PASSWORD_ALLOWED  = 0x0080, // 128
            TEMP_DUPLICATE_ACCOUNT           = 0x0100, // 256
            NORMAL_ACCOUNT                   = 0x0200, // 512
            INTERDOMAIN_TRUST_ACCOUNT        = 0x0800, // 2048
            WORKSTATION_TRUST_ACCOUNT        = 0x1000, // 4096
            SERVER_TRUST_ACCOUNT             = 0x2000, // 8192
            Unused1                          = 0x4000, // 16384
            Unused2                          = 0x8000, // 32768
            DONT_EXPIRE_PASSWD               = 0x10000, // 65536
            MNS_LOGON_ACCOUNT                = 0x20000, // 131072
            SMARTCARD_REQUIRED               = 0x40000, // 262144
            TRUSTED_FOR_DELEGATION           = 0x80000, // 524288
            NOT_DELEGATED                    = 0x100000, // 1048576
            USE_DES_KEY_ONLY                 = 0x200000, // 2097152
            DONT_REQUIRE_PREAUTH             = 0x400000, // 4194304
            PASSWORD_EXPIRED                 = 0x800000, // 8388608
            TRUSTED_TO_AUTHENTICATE_FOR_DELEGATION = 0x1000000, // 16777216
            PARTIAL_SECRETS_ACCOUNT          = 0x04000000, //// 67108864
            USE_AES_KEYS = 134217728,
        }
    }

    // Helper methods
    public static class ExtensionMethods
    {
        /// <summary>
        /// Returns the first value as text, or null when the property is absent; later values of a
        /// multi-valued attribute are ignored.
        /// </summary>
        public static string GetStringProperty(this SearchResult sr, string property)
        {
            if (sr.Properties.Contains(property))
            {
                return sr.Properties[property][0].ToString();
            }

            return null;
        }

        /// <summary>
        /// The first value is unboxed, so it must already be a long; an absent property gives null.
        /// </summary>
        public static long? GetInt64Property(this SearchResult sr, string property)
        {
            if (sr.Properties.Contains(property))
            {
                return (long)sr.Properties[property][0];
            }

            return null;
        }

        /// <summary>
        /// The first value is unboxed, so it must already be an int; an absent property gives null.
        /// </summary>
        public static int? GetIntegerProperty(this SearchResult sr, string property)
        {
            if (sr.Properties.Contains(property))
            {
                return (int)sr.Properties[property][0];
            }

            return null;
        }

        /// <summary>
        /// The first value is unboxed, so it must already be a DateTime; an absent property gives
        /// null.
        /// </summary>
        public static DateTime? GetDateTimeProperty(this SearchResult sr, string property)
        {
            if (sr.Properties.Contains(property))
            {
                return (DateTime)sr.Properties[property][0];
            }

            return null;
        }
    }
}
