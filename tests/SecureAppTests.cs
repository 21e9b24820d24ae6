/*
 * Tests the licensing component from the outside. With no key file beside the tests, every
 * SecureApp query reports failure and its diagnostics name the missing file. A SecureAppKey is
 * valid when it is perpetual or its expiry is no earlier than today's UTC date, and a product
 * check also needs a product match that ignores case. The key-file string encryption returns the
 * original text on decryption.
 */
using System;
using WELVAVEX.Common.SecureApp;
using Xunit;

namespace ScanWin.Tests
{
    public class SecureAppTests
    {
        [Fact]
        public void WithoutAKeyFileEveryCheckAnswersNotValid()
        {
            ISecureApp app = new SecureApp();

            // Returns false yet still fills the path, so callers get the expected location even
            // when the file is absent.
            Assert.False(app.GetKeyFilePath(out var path));
            Assert.EndsWith("SecureApp.lkf", path);
            Assert.False(app.IsValid());
            Assert.False(app.IsValid("ScanWin"));
            Assert.False(app.GetKeyProduct(out var product));
            Assert.Null(product);
            Assert.False(app.GetKeyExpiry(out var expiry));
            Assert.Null(expiry);
            var diagnostics = app.Diagnostics();
            Assert.Contains("Key File Failed To Load: SecureApp.lkf", diagnostics);
            Assert.DoesNotContain("Key Is Valid", diagnostics);
        }

        [Fact]
        public void KeyRulesPerpetualExpiryAndProduct()
        {
            Assert.True(new SecureAppKey { IsPerpetual = true }.IsValid());
            // Expiry on today's date passes and yesterday's fails, so the boundary is inclusive.
            Assert.True(new SecureAppKey { Expiry = DateTime.UtcNow.Date }.IsValid());
            Assert.False(new SecureAppKey { Expiry = DateTime.UtcNow.Date.AddDays(-1) }.IsValid());
            // A key with neither the perpetual flag nor an expiry is invalid.
            Assert.False(new SecureAppKey().IsValid());

            var key = new SecureAppKey { IsPerpetual = true, Product = "ScanWin" };
            // The product comparison ignores case: "ScanWin" matches "SCANWIN".
            Assert.True(key.IsValid("SCANWIN"));
            Assert.False(key.IsValid("Other"));
            Assert.False(key.IsValid(null));
            // A key with no product fails any product check, even when perpetual.
            Assert.False(new SecureAppKey { IsPerpetual = true }.IsValid("ScanWin"));
            // A matching product does not rescue an expired key.
            Assert.False(new SecureAppKey { Product = "ScanWin", Expiry = DateTime.UtcNow.AddDays(-2) }.IsValid("ScanWin"));
        }

        [Fact]
        public void TextComesBackWholeThroughTheKeyFileEncryption()
        {
            var cipher = SecureAppEncryptionHelper.EncryptString("Drawing office, 3 seats");

            Assert.NotEqual("Drawing office, 3 seats", cipher);
            Assert.Equal("Drawing office, 3 seats", SecureAppEncryptionHelper.DecryptString(cipher));
        }
    }
}
