using System;
using System.Security.Cryptography;
using System.Text;

namespace ADPhotoEditor.Utils
{
    /// <summary>
    /// Protects text with DPAPI in CurrentUser scope: a value encrypted here decrypts only under
    /// the same Windows user profile.
    /// </summary>
    public class Crypto
    {
        /// <summary>
        /// Encrypt the given string for the current user with the Windows data protection API.
        /// </summary>
        /// <returns>Encrypted string.</returns>
        public static string Encrypt(string clearText)
        {
            // Null and empty pass through unchanged, so an unset value round-trips without calling
            // DPAPI.
            if (String.IsNullOrEmpty(clearText))
                return clearText;

            byte[] protectedData = ProtectedData.Protect(Encoding.UTF8.GetBytes(clearText), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(protectedData);
        }

        /// <summary>
        /// Decrypt the given string.
        /// </summary>
        /// <returns>The decrypted string.</returns>
        public static string Decrypt(string cipher)
        {
            if (String.IsNullOrEmpty(cipher))
                return cipher;

            // A non-Base64 input throws FormatException, and data protected under another user
            // throws CryptographicException.
            var data = Convert.FromBase64String(cipher);
            byte[] unprotectedData = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(unprotectedData);
        }
    }
}
