/*
 * Tests FilePackageManager and RegistryPackageManager loading their XML package definitions.
 * Called with no argument, they load default files. Given a list, the files are merged in the
 * list's order. Given a single path, the earlier content is replaced. With true as the second
 * argument, the file must carry a valid XML signature. The manager's conversions are also checked:
 * every package's files to find, only Process entries as processes, and only CopyFiles packages as
 * files to copy. Sign adds the enveloped signature that the validation case needs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using WELVAVEX.Common.Logger;
using WELVAVEX.Common.WMI.Common;
using Xunit;

namespace ScanWin.Tests
{
    public class PackageManagerTests
    {
        /// <summary>
        /// Writes one publisher with two packages: a named one with CopyFiles, a file and a
        /// process, and a Viewer package with only a file. The interpolated values are not escaped.
        /// </summary>
        private static string PackageFile(string dir, string name, string publisher, string package, string file)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<FilePackages>
  <Publisher Name=""{publisher}"">
    <Package Name=""{package}"" CopyFiles=""true""><File>{file}</File><Process>{file}</Process></Package>
    <Package Name=""Viewer""><File>view.exe</File></Package>
  </Publisher>
</FilePackages>");
            return path;
        }

        private static string LastLog() => MessagesAndStatistics.Instance.LastMessage.MessageText;

        [Fact]
        public void DefaultFilesLoadAndConvert()
        {
            var files = new FilePackageManager();
            Assert.True(files.LoadFilePackageFile());
            // The default file package definitions are expected to hold a single publisher with a
            // single file.
            Assert.Equal("Autodesk", files.FilePackages.Publishers.Single().Name);
            Assert.Equal("acad.exe", files.GetAsWmiFilesToFind().Files.Single().Name);

            var registry = new RegistryPackageManager();
            Assert.True(registry.LoadRegistryPackageFile());
            Assert.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Autodesk", registry.RegistryPackages.Publishers.Single().Packages.Single().Keys.Single());
        }

        [Fact]
        public void SeveralPathsAppendPublishersInOrderAndConvertEveryPackage()
        {
            var dir = TestFolder.Create();
            var first = PackageFile(dir, "a.xml", "Autodesk", "AutoCAD", "acad.exe");
            var second = PackageFile(dir, "b.xml", "Bentley", "MicroStation", "ustation.exe");
            var manager = new FilePackageManager();

            // The second file is listed first, so publishers follow the list order rather than the
            // file names.
            Assert.True(manager.LoadFilePackageFile(new List<string> { second, first }));
            Assert.Equal(new[] { "Bentley", "Autodesk" }, manager.FilePackages.Publishers.Select(p => p.Name));
            // Each publisher adds both of its packages' files. Only the named packages add
            // processes and files to copy, because the Viewer package has neither a Process nor
            // CopyFiles.
            Assert.Equal(new[] { "ustation.exe", "view.exe", "acad.exe", "view.exe" }, manager.GetAsWmiFilesToFind().Files.Select(f => f.Name));
            Assert.Equal(new[] { "Bentley/MicroStation/ustation.exe", "Autodesk/AutoCAD/acad.exe" }, manager.GetAsWmiProcesses().Processes.Select(p => p.Publisher + "/" + p.Package + "/" + p.Name));
            Assert.Equal(new[] { "ustation.exe", "acad.exe" }, manager.GetAsWmiFilesToCopy().Files.Select(f => f.Name));

            // A single path replaces the publishers loaded earlier rather than appending to them.
            Assert.True(manager.LoadFilePackageFile(first));
            Assert.Equal("Autodesk", manager.FilePackages.Publishers.Single().Name);
        }

        [Fact]
        public void MissingUnreadableUnsignedAndTamperedFilesFailWhileGoodFilesLoad()
        {
            var dir = TestFolder.Create();
            var good = PackageFile(dir, "good.xml", "Autodesk", "AutoCAD", "acad.exe");
            var manager = new FilePackageManager();

            // A missing path makes the result false, but the good file in the same list still
            // loads.
            Assert.False(manager.LoadFilePackageFile(new List<string> { Path.Combine(dir, "missing.xml"), good }));
            Assert.Contains("does not exist", MessagesAndStatistics.Instance.Messages.Last(m => m.Source == "FilePackageManager" && m.MessageText.Contains("missing.xml")).MessageText);
            Assert.Equal("Autodesk", manager.FilePackages.Publishers.Single().Name);

            var broken = Path.Combine(dir, "broken.xml");
            File.WriteAllText(broken, "<FilePackages><Publisher>");
            // The broken file fails the load, while the count stays at one publisher from the good
            // file.
            Assert.False(manager.LoadFilePackageFile(new List<string> { broken, good }));
            Assert.Single(manager.FilePackages.Publishers);
            var registry = new RegistryPackageManager();
            Assert.False(registry.LoadRegistryPackageFile(broken));
            Assert.StartsWith("Error loading registry package file", LastLog());

            // With validation on, an unsigned file is rejected and the publishers already loaded
            // are cleared.
            Assert.False(manager.LoadFilePackageFile(good, true));
            Assert.Contains("fails validation", LastLog());
            Assert.Empty(manager.FilePackages.Publishers);

            var signed = PackageFile(dir, "signed.xml", "Autodesk", "AutoCAD", "acad.exe");
            Sign(signed);
            Assert.True(manager.LoadFilePackageFile(signed, true));
            Assert.Equal("Autodesk", manager.FilePackages.Publishers.Single().Name);

            // Changing any signed text after signing makes the digest differ, so validation fails.
            File.WriteAllText(signed, File.ReadAllText(signed).Replace("acad.exe", "evil.exe"));
            Assert.False(manager.LoadFilePackageFile(signed, true));
            Assert.Contains("fails validation", LastLog());
        }

        private static void Sign(string path)
        {
            // Whitespace is preserved because the digest covers the exact text, and reformatting
            // on save would break it.
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(path);
            // A fresh key is made on every run, so validation can succeed only by using the public
            // key carried inside the file.
            using (var key = new RSACryptoServiceProvider(2048))
            {
                var signedXml = new SignedXml(document) { SigningKey = key };
                // An empty URI signs the whole document. The enveloped transform leaves the
                // Signature element out of the digest, which is needed because that element is
                // appended to the document it signs.
                var reference = new Reference { Uri = "" };
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.KeyInfo = new KeyInfo();
                signedXml.KeyInfo.AddClause(new RSAKeyValue(key));
                signedXml.ComputeSignature();
                document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            }
            document.Save(path);
        }
    }
}
