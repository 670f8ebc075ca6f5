/*
 * Keeps the list of purchased product IDs on disk. Load reads the stored file, decrypts it with
 * AES and XML-deserializes it. Save does the reverse, writing to the same folder and file name.
 * UnlockItem and LoadFromStore change IAPProducts in memory and then call Save, so the file
 * follows each change. Load, Save, UnlockItem and LoadFromStore catch errors and log them through
 * CCLog instead of throwing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using Zenvodor.Common.Common;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Services.Store;
using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Domain
{
    public class GameUnlockedItems
    {
        /// <summary>
        /// Both Load and Save use this folder and the file name below, so changing either leaves
        /// earlier saved data unread.
        /// </summary>
        private const string PREF_FOLDER = "tcrsettings";
        private const string PREF_NAME = "xsoundsmusics";

        /// <summary>
        /// It is public with a setter so the XML serializer writes it and restores it.
        /// </summary>
        public List<String> IAPProducts { get; set; }

        public GameUnlockedItems()
        {
            IAPProducts = new List<string>();
        }

        public static GameUnlockedItems Load()
        {
            // Starts empty, so a missing file or a failed read, decrypt or deserialize still
            // returns a usable object.
            GameUnlockedItems result = new GameUnlockedItems();
            try
            {
                if (StorageEngine.FileExists(PREF_FOLDER, PREF_NAME))
                {
                    var fileData = StorageEngine.ReadFile(PREF_FOLDER, PREF_NAME);

                    var data = EncryptionHelper.DecryptFromBytes_Aes(fileData);
                    result = ObjectSerializer<GameUnlockedItems>.XmlDeserialize(data);
                }
            }
            catch(Exception error){
                CCLog.Log("Error loading: " + error);
            }

            // Covers a null result or a null list, so callers can use IAPProducts without
            // checking.
            if (result == null)
                result = new GameUnlockedItems();

            if (result.IAPProducts == null)
                result.IAPProducts = new List<string>();

            return result;
        }

        public void Save()
        {
            try
            {
                var fileData = ObjectSerializer<GameUnlockedItems>.XmlSerialize(this);
                var encryptedData = EncryptionHelper.EncryptToBytes_Aes(fileData);

                StorageEngine.WriteFile(PREF_FOLDER, PREF_NAME, encryptedData);
            }
            catch (Exception error)
            {
                CCLog.Log("Error saving: " + error);
            }
        }

        public void UnlockItem(string productId)
        {
            try
            {
                this.IAPProducts.Add(productId);
                // Saves after each unlock so the change is on disk before the method returns.
                this.Save();
            }
            catch (Exception error)
            {
                CCLog.Log("Error saving: " + error);
            }
        }

        public void LoadFromStore(LicenseInformationBase licenseInfo)
        {
            try
            {
                // Set only when an ID is added, so two new licenses cause one write and no new
                // licenses cause none.
                bool needsToSaveUnlockedItems = false;
                if (licenseInfo != null && licenseInfo.ProductLicenses != null && licenseInfo.ProductLicenses.Count > 0)
                {
                    //if a product is in the list of active licenses, then add it to the in app purchases.
                    foreach (string productKey in licenseInfo.ProductLicenses.Keys)
                    {
                        var productLicense = licenseInfo.ProductLicenses[productKey];
                        // Skips inactive licenses, null or empty IDs, and IDs already listed.
                        if (productLicense.IsActive
                            && !String.IsNullOrEmpty(productLicense.ProductId)
                            && !this.IAPProducts.Contains(productLicense.ProductId))
                        {//only if it is not yet available
                            this.IAPProducts.Add(productLicense.ProductId);
                            needsToSaveUnlockedItems = true;
                        }
                    }
                }

                if (needsToSaveUnlockedItems)
                    this.Save();
            }
            catch (Exception error)
            {
                CCLog.Log("Error loading store: " + error);
            }
        }
    }
}
