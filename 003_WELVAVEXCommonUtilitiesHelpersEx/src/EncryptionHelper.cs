using System.Security.Cryptography;
using WELVAVEX.Common.SecureApp;

namespace WELVAVEX.Common.Utilities.Helpers
{
    /// <summary>
    /// SecureAppEncryptionHelper under the name the parts use. Empty in gives empty out, which a
    /// sheet password reads as "no protection".
    /// </summary>
    public static class EncryptionHelper
    {
        static EncryptionHelper()
        {
            // Mono's CryptoConfig lacks the algorithm name that SecureAppEncryptionHelper asks
            // Aes.Create for; .NET Framework maps it to the same class.
            CryptoConfig.AddAlgorithm(typeof(AesCryptoServiceProvider), "AesCryptoServiceProvider");
        }

        public static string EncryptString(string plainText)
        {
            return string.IsNullOrEmpty(plainText) ? plainText : SecureAppEncryptionHelper.EncryptString(plainText);
        }

        public static string DecryptString(string cipherText)
        {
            return string.IsNullOrEmpty(cipherText) ? cipherText : SecureAppEncryptionHelper.DecryptString(cipherText);
        }
    }
}
