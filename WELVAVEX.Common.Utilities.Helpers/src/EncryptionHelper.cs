using WELVAVEX.Common.SecureApp;

namespace WELVAVEX.Common.Utilities.Helpers
{
    /// <summary>
    /// SecureAppEncryptionHelper under the name the parts use. Empty in gives empty out, which a
    /// sheet password reads as "no protection".
    /// </summary>
    public static class EncryptionHelper
    {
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
