/*
 * Encrypts and decrypts strings with AES-CBC, deriving both the key and the IV from the configured
 * encryptKey; ciphers travel as Base64 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ResfullApi.Models
{
    // Deterministic: the same text always gives the same cipher, since passwords are compared encrypted in the database.
    public static class CustomEncryption
    {
        private static Aes create()
        {
            // SHA-256 gives 32 bytes, so the key is AES-256, and the IV is the first 16 bytes of
            // the same hash. The setting is reread from configuration on every call.
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Common.GetValuesAppSetting("webConfig", "encryptKey")));
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = hash.AsSpan(0, 16).ToArray();
            return aes;
        }

        public static string Encrypt(string plain)
        {
            using (Aes aes = create())
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(plain ?? ""), aes.IV));
        }

        public static string Decrypt(string cipher)
        {
            try
            {
                using (Aes aes = create())
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipher), aes.IV));
            }
            catch (Exception)
            {
                // Bad Base64, a different key or broken padding all return "", which looks the
                // same as decrypting an encrypted empty string.
                return "";
            }
        }
    }
}
