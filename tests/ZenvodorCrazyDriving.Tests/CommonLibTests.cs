/*
 * Checks the storage and encryption calls the game's saving uses. A payload is AES-encrypted,
 * written through StorageEngine and read back: the stored bytes must differ from the plain ones
 * and decrypt to them exactly. After deletion the file must not exist and must read as null, and
 * plain bytes given to the decryptor must throw a CryptographicException.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using Zenvodor.Common.Common;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The maker's library as the game's saving relies on it.</summary>
    [Collection("AppData")]
    public class CommonLibTests
    {
        /// <summary>
        /// Static, so every instance of this class in one run shares the folder name, and the Guid
        /// keeps it apart from other runs.
        /// </summary>
        private static readonly string DataDir = Path.Combine(Path.GetTempPath(), "cd-common-" + Guid.NewGuid().ToString("N"));

        public CommonLibTests()
        {
            Android.App.Host.Configure(DataDir, null);
        }

        [Fact]
        public void A_saved_encrypted_file_reads_back_and_a_missing_or_foreign_one_does_not()
        {
            var data = Encoding.UTF8.GetBytes("<UserStats><CurrentGold>1200</CurrentGold></UserStats>");
            StorageEngine.WriteFile("settings", "cdusts", EncryptionHelper.EncryptToBytes_Aes(data));

            var stored = StorageEngine.ReadFile("settings", "cdusts");
            Assert.NotEqual(data, stored);
            Assert.Equal(data, EncryptionHelper.DecryptFromBytes_Aes(stored));

            StorageEngine.DeleteFile("settings", "cdusts");
            Assert.False(StorageEngine.FileExists("settings", "cdusts"));
            Assert.Null(StorageEngine.ReadFile("settings", "cdusts"));
            Assert.ThrowsAny<CryptographicException>(() => EncryptionHelper.DecryptFromBytes_Aes(data));
        }
    }
}
