using System;

namespace WELVAVEX.Common.SecureApp
{
    /// <summary>
    /// This is the SecureApp Class.
    /// </summary>
    public class SecureApp : ISecureApp
    {
        /// <summary>
        /// Each SecureApp builds its own Validator, so every instance reads and caches the key file
        /// separately.
        /// </summary>
        private readonly IValidator _validator;


        /// <summary>
        /// Create the SecureApp
        /// </summary>
        public SecureApp()
        {
            _validator = new Validator();
        }

        /// <summary>
        /// Determine if the License Key is valid.
        /// </summary>
        /// <returns>true if valid otherwise returns false.</returns>
        public bool IsValid()
        {
            return _validator.IsValid();
        }


        /// <summary>
        /// Checks if the license key is valid with the given product name.
        /// </summary>
        /// <param name="product">The product is checked against the registered application product.</param>
        /// <returns>true if valid for the product otherwise return false.</returns>
        public bool IsValid(string product)
        {
            return _validator.IsValid(product);
        }


        /// <summary>
        /// Gets the Key File Path.
        /// </summary>
        /// <param name="path">out: the path for the Key File.</param>
        /// <returns>true if it exists otherwise returns false it does not exist.</returns>
        public bool GetKeyFilePath(out string path)
        {
            // The path is set even when false is returned, giving the location where the key file
            // is expected.
            return _validator.GetKeyFilePath(out path);
        }


        /// <summary>
        /// Gets the full diagnostics about the key file.
        /// </summary>
        /// <returns>A string having diagnostics information for the key file, key is loaded and validated</returns>
        public string Diagnostics()
        {
            return _validator.Diagnostics();
        }


        /// <summary>
        /// Gets the registered product.
        /// </summary>
        /// <param name="product">The out: the registered application product.</param>
        /// <returns>true if the key load was successful otherwise false.</returns>
        public bool GetKeyProduct(out string product)
        {
            // A true result only means the key loaded; the product may still be null.
            return _validator.GetKeyProduct(out product);
        }


        /// <summary>
        /// Gets the registered expiry date.
        /// </summary>
        /// <param name="expiry">the registered expiry date.</param>
        /// <returns>true if the key load was successful otherwise false.</returns>
        public bool GetKeyExpiry(out DateTimeOffset? expiry)
        {
            // Expiry is null when the key file has no ExpiryDate element, even on success.
            return _validator.GetKeyExpiry(out expiry);
        }
    }
}
