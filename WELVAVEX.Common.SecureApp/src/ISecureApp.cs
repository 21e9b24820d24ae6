using System;

namespace WELVAVEX.Common.SecureApp
{
    /// <summary>
    /// Defines the contract for the SecureApp class.
    /// </summary>
    public interface ISecureApp
    {
        /// <summary>
        /// Each Get method returns false when the key file is missing or unreadable.
        /// </summary>
        bool IsValid();
        bool IsValid(string product);
        string Diagnostics();
        bool GetKeyFilePath(out string path);
        bool GetKeyProduct(out string product);
        bool GetKeyExpiry(out DateTimeOffset? expiry);
    }
}
