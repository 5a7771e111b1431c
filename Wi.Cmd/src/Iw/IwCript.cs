using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Iw
{
    /// <summary>
    /// AES encryption of the secret key kept in the key file. The AES key is derived from the
    /// machine and user names, so a key file opens only where it was written.
    /// </summary>
    public static class IwCript
    {
        private static byte[] Key
        {
            get { return SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName)); }
        }

        /// <summary>
        /// Base64 of a fresh IV followed by the cipher text.
        /// </summary>
        public static string Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)).ToArray());
            }
        }

        public static string Decrypt(string text)
        {
            var data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }
    }
}
