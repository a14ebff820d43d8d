using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BetBotPro.Helpers
{
    /// <summary>
    /// AES encryption of a short text under a pass phrase, for the stored username. The Base64
    /// result holds a random salt (16 bytes), a random IV (16 bytes) and the cipher text; the key
    /// is derived from the pass phrase and the salt with PBKDF2.
    /// </summary>
    public static class StringCipher
    {
        public static string Encrypt(string plainText, string passPhrase)
        {
            byte[] saltAndIv = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(saltAndIv);
            }
            byte[] plain = Encoding.UTF8.GetBytes(plainText);
            using (var aes = CreateAes(passPhrase, saltAndIv))
            using (var encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(saltAndIv.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray());
            }
        }

        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] all = Convert.FromBase64String(cipherText);
            using (var aes = CreateAes(passPhrase, all))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(all, 32, all.Length - 32));
            }
        }

        private static Aes CreateAes(string passPhrase, byte[] saltAndIv)
        {
            var aes = Aes.Create();
            using (var key = new Rfc2898DeriveBytes(passPhrase, saltAndIv.Take(16).ToArray(), 10000))
            {
                aes.Key = key.GetBytes(32);
            }
            aes.IV = saltAndIv.Skip(16).Take(16).ToArray();
            return aes;
        }
    }
}
