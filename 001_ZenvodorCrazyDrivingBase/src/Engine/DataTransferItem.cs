/*
 * Bundles GameStats and UserStats for transfer. SerializeAsBytes writes them as XML and encrypts
 * that with an AES helper, and LoadFromBytes undoes both steps in reverse order. InitAndRestore
 * makes sure both members exist before each restores itself. Failures are logged, then returned as
 * null when writing, or as a default item when reading.
 */
using System;
using System.Xml.Serialization;

using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Logging;
using Zenvodor.CrazyDrivingBase.Common;
using Cocos2D;
using Zenvodor.Common.Services.PhoneService;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    public class DataTransferItem
    {
        /// <summary>
        /// These are public fields, so the XML serializer picks them up.
        /// </summary>
        public GameStats GameStats;
        public UserStats UserStats;

        public string SerializeAsString()
        {
            try
            {
                return ObjectSerializer<DataTransferItem>.XmlSerializeAsString(this);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            return null;
        }

        public byte[] SerializeAsBytes()
        {
            try
            {
                byte[] xmlData = ObjectSerializer<DataTransferItem>.XmlSerialize(this);
                // Encryption follows serialization here, and LoadFromBytes decrypts before it
                // deserializes; the two methods must stay mirror images.
                return EncryptionHelper.EncryptToBytes_Aes(xmlData);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            return null;
        }

        public static DataTransferItem LoadFromBytes(byte[] serializedData)
        {
            // Starts from an empty item, so a failed decrypt or parse still returns an object,
            // which InitAndRestore fills with new default stats.
            DataTransferItem info = new DataTransferItem();

            try
            {
                Byte[] decryptedData = EncryptionHelper.DecryptFromBytes_Aes(serializedData);
                info = ObjectSerializer<DataTransferItem>.XmlDeserialize(decryptedData);
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }

            info.InitAndRestore();
            return info;

        }

        /// <summary>
        /// Nulls are replaced first because both InitAndRestore calls below need an instance.
        /// </summary>
        public void InitAndRestore()
        {
            if (this.GameStats == null)
                this.GameStats = new GameStats();
            if (this.UserStats == null)
                this.UserStats = new UserStats();

            GameStats.InitAndRestore();
            UserStats.InitAndRestore();
        }
        

    }
}
