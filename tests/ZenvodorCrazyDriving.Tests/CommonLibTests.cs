using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Xunit;
using Zenvodor;
using Zenvodor.Common.Cocos2d.Controls;
using Zenvodor.Common.Common;

namespace ZenvodorCrazyDriving.Tests
{
    /// <summary>The maker's library as the game's saving, cloning and label layout rely on it.</summary>
    [Collection("AppData")]
    public class CommonLibTests
    {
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

        public class Setup
        {
            public string Code { get; set; }
            [XmlIgnore]
            public string Name { get; set; }
            public List<Setup> Parts { get; set; }
        }

        [Fact]
        public void A_clone_is_independent_and_JSON_carries_what_XML_carries()
        {
            var setup = new Setup { Code = "race", Name = "Race", Parts = new List<Setup> { new Setup { Code = "power", Name = "Power" } } };

            var clone = ObjectHelper<Setup>.XmlClone(setup);
            clone.Parts[0].Code = "grip";
            clone.Parts.Add(new Setup());
            Assert.Equal("power", setup.Parts[0].Code);
            Assert.Single(setup.Parts);
            Assert.Null(clone.Name);

            var json = ObjectHelper<Setup>.JSonSerializeToString(setup);
            var back = ObjectHelper<Setup>.JSonDeserializeFromString(json);
            Assert.DoesNotContain("Power", json);
            Assert.Equal(ObjectSerializer<Setup>.XmlSerializeAsString(setup), ObjectSerializer<Setup>.XmlSerializeAsString(back));
        }

        [Fact]
        public void A_fitted_label_stays_within_its_box_after_its_text_changes()
        {
            var label = new CCLabelBMFontFit("1", "fonts/std-main-font-export.fnt", 120, 30);
            foreach (var text in new[] { "123,456,789 gold coins", "", "7" })
            {
                label.Text = text;
                Assert.InRange(label.ContentSizeInPixels.Width, 0, 120.01f);
                Assert.InRange(label.ContentSizeInPixels.Height, 0, 30.01f);
            }
            Assert.Equal(30, label.ContentSizeInPixels.Height, 2);
        }
    }
}
