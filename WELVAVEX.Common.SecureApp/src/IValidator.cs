using System;

namespace WELVAVEX.Common.SecureApp
{
    /// <summary>
    /// Defines the contract for the Validator class.
    /// </summary>
    internal interface IValidator
    {
        /// <summary>
        /// SecureApp forwards every call here unchanged, so both contracts must stay in step.
        /// </summary>
        bool IsValid();
        bool IsValid(string product);
        string Diagnostics();
        bool GetKeyFilePath(out string path);
        bool GetKeyProduct(out string product);
        bool GetKeyExpiry(out DateTimeOffset? expiry);
    }
}
