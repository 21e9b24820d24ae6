/*
 * Reads and writes objects as XML files with XmlSerializer, and checks that a file carries exactly
 * one valid enveloped XML signature. ReadFromXmlFile and WriteToXmlFile are inverses for the same
 * type T. VerifySignatureOfLDXmlFile loads the file with its whitespace intact before the check.
 */
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;

namespace WELVAVEX.Common.Utilities.Helpers
{
    public static class XmlHelper
    {
        public static T ReadFromXmlFile<T>(string filePath)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StreamReader(filePath))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public static void WriteToXmlFile<T>(string filePath, T objectToWrite, bool append)
        {
            var serializer = new XmlSerializer(typeof(T));
            // With append true, the serialized document goes after whatever the file already
            // holds; with false, the file is overwritten.
            using (var writer = new StreamWriter(filePath, append))
            {
                serializer.Serialize(writer, objectToWrite);
            }
        }

        /// <summary>
        /// Checks the enveloped XML signature of a file against the key that the signature
        /// carries. An unsigned or altered file fails.
        /// </summary>
        public static bool VerifySignatureOfLDXmlFile(string filePath)
        {
            // Whitespace is part of the signed content, so keeping it as written lets the digest
            // match; normalised whitespace would make a correctly signed file fail.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(filePath);

            var signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            // No signature, or more than one, returns false before SignedXml is built.
            if (signatures.Count != 1)
            {
                return false;
            }

            var signedXml = new SignedXml(document);
            signedXml.LoadXml((XmlElement)signatures[0]);
            return signedXml.CheckSignature();
        }
    }
}
