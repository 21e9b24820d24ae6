using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WELVAVEX.Common.SecureApp
{
    /// <summary>
    /// This class is used to encrypt and decrypt the key file.
    /// Two methods Encyrpt and Decrypt which uses Rfc2898DeriveBytes, Aes and then ICryptoTransform for encryption.
    /// </summary>
    public static class SecureAppEncryptionHelper
    {
        /// <summary>
        /// Shared Secret Password
        /// </summary>
        private const string SHARED_SECRET = "SHARED_SECRET_PLACEHOLDER";

        private static readonly byte[] _salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");

        static SecureAppEncryptionHelper()
        {
            // Mono's CryptoConfig lacks the algorithm name that Aes.Create is asked for below;
            // .NET Framework maps it to the same class.
            CryptoConfig.AddAlgorithm(typeof(AesCryptoServiceProvider), "AesCryptoServiceProvider");
        }

        /// <summary>
        /// Encrypts the string and returns it. 
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        public static string EncryptString(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentNullException(nameof(plainText));

            string outStr = null; // Encrypted string to return
            Aes aesAlg = null; // Aes encryption algorithm

            try
            {
                // generate the key from the shared secret and the salt
                var key = new Rfc2898DeriveBytes(SHARED_SECRET, _salt);

                // Create an Aes object
                // with the specified key and IV.
                using (aesAlg = Aes.Create("AesCryptoServiceProvider"))
                {
                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);

                    // Create an encryptor to perform the stream transform.
                    var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for encryption.
                    using (var msEncrypt = new MemoryStream())
                    {
                        // prepend the IV
                        msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, sizeof(int));
                        msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);
                        using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (var swEncrypt = new StreamWriter(csEncrypt))
                            {
                                //Write all data to the stream.
                                swEncrypt.Write(plainText);
                            }
                        }

                        outStr = Convert.ToBase64String(msEncrypt.ToArray());
                    }
                }
            }
            finally
            {
                // Clear the Aes object.
                aesAlg?.Clear();
            }

            // Return the encrypted bytes from the memory stream.
            return outStr;
        }

        /// <summary>
        /// Decrypt the given base64 string.
        /// </summary>
        /// <param name="cipherText">Base64 string</param>
        /// <returns>Decrypted string</returns>
        public static string DecryptString(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                throw new ArgumentNullException(nameof(cipherText));
            Aes aesAlg = null;

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            try
            {
                var key = new Rfc2898DeriveBytes(SHARED_SECRET, _salt);

                // extract the plaintext
                using (var msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (aesAlg = Aes.Create("AesCryptoServiceProvider"))
                {
                    aesAlg.Key = key.GetBytes(aesAlg.KeySize / 8);
                    // Get the IV from the message.	
                    aesAlg.IV = ReadByteArray(msDecrypt);

                    // Create a decryptor
                    var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                    // Create the streams used for decryption.
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                // Clear the Aes object.
                aesAlg?.Clear();
            }

            return plaintext;
        }

        private static byte[] ReadByteArray(Stream s)
        {
            var lenBytes = new byte[sizeof(int)];
            if (s.Read(lenBytes, 0, 4) != 4)
            {
                throw new InvalidOperationException("Stream did not contain properly formatted byte array");
            }

            var buffer = new byte[BitConverter.ToInt32(lenBytes, 0)];
            if (s.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new InvalidOperationException("Did not read byte array properly");
            }

            return buffer;
        }
    }
}
