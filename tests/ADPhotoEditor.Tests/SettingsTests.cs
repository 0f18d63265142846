/*
 * Tests the registry-backed Options settings and the ciphers behind the stored secrets.
 * RegistryTest deletes the settings key under HKEY_CURRENT_USER before and after each test, so
 * every test starts from defaults. StoredValue reads the raw registry value to show what is
 * actually written, which is how the tests confirm that the product key and password are not kept
 * as plain text.
 */
using ADPhotoEditor.Model;
using ADPhotoEditor.Utils;
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ADPhotoEditor.Tests
{
    /// <summary>
    /// Starts and ends each test with no settings key in the registry.
    /// </summary>
    public abstract class RegistryTest : IDisposable
    {
        protected RegistryTest()
        {
            // Clearing at construction as well also removes a key left behind by an earlier run
            // that never reached Dispose.
            Dispose();
        }

        public void Dispose()
        {
            // Passing false means no exception is thrown when the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(Options.REG_PATH, false);
        }
    }

    /// <summary>
    /// Settings kept in the registry, and the encryption behind them.
    /// </summary>
    public class SettingsTests : RegistryTest
    {

        private static object StoredValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(Options.REG_PATH))
            {
                return key.GetValue(name);
            }
        }

        [Fact]
        public void UnsetSettingsReadAsTheirDefaults()
        {
            Assert.True(Options.UseCurrentDomain);
            Assert.True(Options.UseCurrentUser);
            Assert.True(Options.UseCredentialManager);
            Assert.Equal(100, Options.PhotoSizeLimit);
            Assert.Equal(string.Empty, Options.CustomDomain);
            Assert.Equal(string.Empty, Options.AlternativePassword);
            Assert.True(Options.IsFirstStart);
        }

        [Fact]
        public void SettingsAreKeptInTheRegistry()
        {
            Options.UseCurrentDomain = false;
            Options.CustomDomain = "corp.example";
            Options.UseCredentialManager = false;
            Options.AlternativeUsername = "admin";
            Options.PhotoSizeLimit = 250;
            Options.CustomADAttributes = "department,title";

            Assert.False(Options.UseCurrentDomain);
            Assert.Equal("corp.example", Options.CustomDomain);
            Assert.False(Options.UseCredentialManager);
            Assert.Equal("admin", Options.AlternativeUsername);
            Assert.Equal(250, Options.PhotoSizeLimit);
            // The raw value compares equal to the int 250, so the limit is stored as a number
            // rather than as text.
            Assert.Equal(250, StoredValue("PhotoSizeLimit"));
            Assert.Equal("department,title", Options.CustomADAttributes);
        }

        [Fact]
        public void UserIdIsCreatedOnceAndKept()
        {
            string id = Options.UserID;

            // The ID is 32 lowercase hex characters, and a second read returns the same value, so
            // it is generated once and saved.
            Assert.Matches("^[0-9a-f]{32}$", id);
            Assert.Equal(id, Options.UserID);
        }

        [Fact]
        public void ProductKeyIsStoredProtectedAndEndsTheFirstStart()
        {
            Options.ProductKey = "ABCD-EFGH";

            // Saving a product key makes IsFirstStart read false.
            Assert.False(Options.IsFirstStart);
            Assert.Equal("ABCD-EFGH", Options.ProductKey);
            Assert.DoesNotContain("ABCD", (string)StoredValue("ProductKey"));
            // The stored value is Crypto ciphertext, and the property decrypts it on read.
            Assert.Equal("ABCD-EFGH", Crypto.Decrypt((string)StoredValue("ProductKey")));
        }

        [Fact]
        public void AlternativePasswordIsStoredProtectedForTheUser()
        {
            Options.AlternativePassword = "Secret1!";

            Assert.Equal("Secret1!", Options.AlternativePassword);
            // The password is kept under the value name Pwd and is encrypted with Crypto, like the
            // product key.
            Assert.DoesNotContain("Secret", (string)StoredValue("Pwd"));
            Assert.Equal("Secret1!", Crypto.Decrypt((string)StoredValue("Pwd")));
        }

        [Fact]
        public void StringCipherNeedsTheSamePassPhrase()
        {
            string first = StringCipher.Encrypt("pässword", "phrase");
            string second = StringCipher.Encrypt("pässword", "phrase");

            // Two encryptions of the same text differ, so the output is not a fixed mapping of the
            // input. Decrypting with another pass phrase throws CryptographicException instead of
            // returning text.
            Assert.NotEqual(first, second);
            Assert.Equal("pässword", StringCipher.Decrypt(first, "phrase"));
            Assert.Throws<CryptographicException>(() => StringCipher.Decrypt(first, "other"));
            // Null in gives null out, and empty in gives empty out, in both StringCipher and
            // Crypto.
            Assert.Null(StringCipher.Encrypt(null, "phrase"));
            Assert.Equal(string.Empty, StringCipher.Decrypt(string.Empty, "phrase"));
        }

        [Fact]
        public void CryptoRoundTripsAndPassesEmptyThrough()
        {
            string cipher = Crypto.Encrypt("key");

            Assert.NotEqual("key", cipher);
            Assert.Equal("key", Crypto.Decrypt(cipher));
            Assert.Null(Crypto.Encrypt(null));
            Assert.Equal(string.Empty, Crypto.Decrypt(string.Empty));
        }

        [Fact]
        public void ConnectionPasswordReadsBackPlain()
        {
            var connection = new Connection(false, "corp.example", false, "admin", "Secret1!");

            Assert.Equal("Secret1!", connection.Password);
        }
    }
}
