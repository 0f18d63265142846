using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ADPhotoEditor.Utils
{
    /// <summary>
    /// Encrypts text with a pass phrase: AES with a key derived from the pass phrase and a random
    /// salt. Salt, IV, cipher text and an HMAC over them are kept together as one Base64 string.
    /// </summary>
    public static class StringCipher
    {
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int MacSize = 32;
        private const int Iterations = 1000;

        public static string Encrypt(string plainText, string passPhrase)
        {
            // Null and empty pass through unchanged, as in Crypto.
            if (String.IsNullOrEmpty(plainText))
                return plainText;

            byte[] salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            using (var aes = Aes.Create())
            using (var keys = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                aes.Key = keys.GetBytes(32);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                using (var encryptor = aes.CreateEncryptor())
                using (var hmac = new HMACSHA256(keys.GetBytes(32)))
                {
                    byte[] data = salt.Concat(aes.IV).Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                    return Convert.ToBase64String(data.Concat(hmac.ComputeHash(data)).ToArray());
                }
            }
        }

        /// <summary>
        /// Throws CryptographicException when the pass phrase is not the one that encrypted the text.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            if (String.IsNullOrEmpty(cipherText))
                return cipherText;

            byte[] all = Convert.FromBase64String(cipherText);
            byte[] data = all.Take(all.Length - MacSize).ToArray();
            byte[] salt = data.Take(SaltSize).ToArray();
            using (var aes = Aes.Create())
            using (var keys = new Rfc2898DeriveBytes(passPhrase, salt, Iterations))
            {
                aes.Key = keys.GetBytes(32);
                aes.IV = data.Skip(SaltSize).Take(IvSize).ToArray();
                using (var hmac = new HMACSHA256(keys.GetBytes(32)))
                {
                    if (!hmac.ComputeHash(data).SequenceEqual(all.Skip(data.Length)))
                        throw new CryptographicException("The pass phrase does not fit the cipher text.");
                }
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, SaltSize + IvSize, data.Length - SaltSize - IvSize);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }
}
