/*
 * Encrypts and decrypts byte arrays with AES, using in both directions the same key and IV derived
 * from one fixed text. Bytes encrypted here therefore decrypt back to the same input, and both
 * directions pass through the shared Transform helper.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Zenvodor.Common.Common
{
    /// <summary>
    /// AES encoding of the save files, with the app's built-in key and IV. Decrypting data that was
    /// not made here throws (bad padding), and callers catch it.
    /// </summary>
    public static class EncryptionHelper
    {
        private const string KEY_TEXT = "Zenvodor.Common.Storage";

        /// <summary>
        /// SHA-256 gives 32 bytes, so the cipher runs with a 256-bit key, recomputed on each use.
        /// </summary>
        private static byte[] Key
        {
            get { using (var sha = SHA256.Create()) return sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_TEXT)); }
        }

        /// <summary>
        /// MD5 gives 16 bytes, matching the AES block size that the IV must have.
        /// </summary>
        private static byte[] IV
        {
            get { using (var md5 = MD5.Create()) return md5.ComputeHash(Encoding.UTF8.GetBytes(KEY_TEXT + ".IV")); }
        }

        public static byte[] EncryptToBytes_Aes(byte[] data)
        {
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                return Transform(encryptor, data);
            }
        }

        public static byte[] DecryptFromBytes_Aes(byte[] data)
        {
            using (var aes = Aes.Create())
            using (var decryptor = aes.CreateDecryptor(Key, IV))
            {
                return Transform(decryptor, data);
            }
        }

        private static byte[] Transform(ICryptoTransform transform, byte[] data)
        {
            using (var ms = new MemoryStream())
            {
                // Disposing the crypto stream writes the final padded block, so ToArray must come
                // after this block ends or the last bytes would be missing.
                using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                {
                    cs.Write(data, 0, data.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
