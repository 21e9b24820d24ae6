using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace WELVAVEX.Common.SecureApp
{
    /// <summary>
    /// Validator class checks if the key is valid.
    /// <br/>
    /// Search for the SecureApp.lkf file in the current executable path.<br/>
    /// If found, read the file and decrypt it and determine its expiry date and IsPerpetual is valid or not.
    /// </summary>
    internal class Validator : IValidator
    {
        private const string KEYFILENAME = "SecureApp.lkf";
        /// <summary>
        /// Stays null until a load succeeds, so failed loads are retried on every call; once set,
        /// the file is not reread except by Diagnostics.
        /// </summary>
        private SecureAppKey _key;

        /// <summary>
        /// Holds the message of the last load failure, shown by Diagnostics.
        /// </summary>
        private string lastMessage = string.Empty;

        public Validator()
        {
        }

        /// <summary>
        /// Checks if the key file exists in the executable path.
        /// <br />
        /// If the key file is not loaded, it will be loaded once and then checked.
        /// </summary>
        /// <returns>true if key is valid otherwise false</returns>
        public bool IsValid()
        {
            if (_key == null)
            {
                if (!LoadKeyFile()) return false;
            }

            return _key.IsValid();
        }


        public bool IsValid(string product)
        {
            if (_key == null)
            {
                if (!LoadKeyFile()) return false;
            }

            return _key.IsValid(product);
        }

        public bool GetKeyProduct(out string product)
        {
            if (_key == null)
            {
                if (!LoadKeyFile())
                {
                    product = null;
                    return false;
                }
            }

            product = _key.Product;
            return true;
        }

        public bool GetKeyExpiry(out DateTimeOffset? expiry)
        {
            if (_key == null)
            {
                if (!LoadKeyFile())
                {
                    expiry = null;
                    return false;
                }
            }

            expiry = _key.Expiry;
            return true;
        }

        /// <summary>
        /// Loads the key file, decrypts the Key and determines its data.
        /// Key.Expiry is set only when the key file contains an ExpiryDate.
        /// </summary>
        /// <returns>true if the key file is found and decrypt is successful</returns>
        private bool LoadKeyFile()
        {
            try
            {
                if (!GetKeyFilePath(out var keyFilePath))
                {
                    // Thrown only to reach the catch below, which turns every failure into a false
                    // result and a stored message.
                    throw new FileNotFoundException(KEYFILENAME);
                }

                var base64Key = File.ReadAllText(keyFilePath);
                var decryptedKey = SecureAppEncryptionHelper.DecryptString(base64Key);
                // The decrypted text must be XML with a SecureApp element; only the first one
                // found is used.
                var keyDoc = XDocument.Parse(decryptedKey).Descendants("SecureApp").FirstOrDefault();
                if (keyDoc == null)
                {
                    throw new FormatException("Error in SecureApp.lkf");
                }

                // IsPerpetual is required: a missing element throws here, and a value other than
                // true or false makes bool.Parse throw. Product and ExpiryDate are optional.
                var isPerpetualValue = keyDoc.Element("IsPerpetual").Value;
                var expiryDate = keyDoc.Element("ExpiryDate");
                var product = keyDoc.Element("Product")?.Value;

                _key = new SecureAppKey
                {
                    IsPerpetual = bool.Parse(isPerpetualValue), 
                    Product = product
                };


                if (expiryDate != null)
                {
                    // ExpiryDate must match yyyy-MM-dd exactly, regardless of the machine's
                    // culture; any other shape fails the load.
                    _key.Expiry = DateTime.ParseExact(expiryDate.Value, "yyyy-MM-dd",
                        System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                lastMessage = e.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Searches in the executable path for SecureApp.lkf file.
        /// </summary>
        /// <param name="path">The key file path</param>
        /// <returns>true if the Key File is found</returns>
        public bool GetKeyFilePath(out string path)
        {
            // CodeBase is a file URI; unescaping turns sequences such as %20 back into spaces.
            var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var cur = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            // A host part means the assembly was loaded from a network share, so the path is
            // rebuilt as a UNC path.
            if (!string.IsNullOrEmpty(uri.Host))
            {
                cur = @"\\" + uri.Host + cur;
            }

            var file = Path.Combine(cur, KEYFILENAME);
            path = file;
            return File.Exists(path);
        }

        public string Diagnostics()
        {
            var sb = new StringBuilder();
            var ass = Assembly.GetExecutingAssembly();
            GetKeyFilePath(out var keyFilePath);

            sb.AppendLine("SecureApp Diagnostics");
            sb.AppendLine($"SecureApp v{ass.GetName().Version}");
            sb.AppendLine($"Key File Path : {keyFilePath}");

            sb.Append($"Loading Key   : ");
            
            // Diagnostics always reloads the file, replacing the cached key when the load
            // succeeds.
            if (LoadKeyFile())
            {
                sb.AppendLine("Key File Loaded Successfully");

                if (!string.IsNullOrEmpty(_key.Product))
                {
                    sb.AppendLine($"Product       : {_key.Product}, Key: IsPerpetual:{_key.IsPerpetual}, Expiry:{_key.Expiry}");
                }
                else
                {
                    sb.AppendLine($"Product       : NotDefined, Key: IsPerpetual:{_key.IsPerpetual}, Expiry:{_key.Expiry}");
                }
            }
            else
            {
                sb.AppendLine($"Key File Failed To Load: {lastMessage}");
            }

            if (_key != null)
            {
                sb.AppendLine($"Key Is Valid  : {_key.IsValid()}");
            }

            return sb.ToString();
        }
    }
}
