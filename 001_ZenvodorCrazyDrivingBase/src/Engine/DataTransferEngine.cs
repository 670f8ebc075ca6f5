/*
 * Carries the game's GameStats and UserStats inside a picture. StoreDataToTransfer appends the
 * encrypted XML of a DataTransferItem to the bytes of a JPEG embedded in the assembly and saves
 * the result to the phone's media. LoadDataToTransfer fetches that picture and cuts off the first
 * part, as long as the embedded JPEG. Both sides need the same embedded image, because only its
 * length marks where the data starts. GetDataToTransfer returns the same stats as XML text without
 * the encryption step.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.Common.Common;
using Zenvodor.Common.Services.Logging;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.Common.Services.PhoneService;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    public class DataTransferEngine
    {
        /// <summary>
        /// This name is both the save name and the prefix searched on load, so changing it leaves
        /// earlier saved pictures unfound.
        /// </summary>
        public const string DATA_FILE_NAME = "tuningcars_transfer_item";

        /// <summary>
        /// Returns null when serialization fails, because SerializeAsString catches and logs the
        /// error.
        /// </summary>
        public static string GetDataToTransfer()
        {
            DataTransferItem item = new DataTransferItem();
            item.GameStats = CDContext.GameStats;
            item.UserStats = CDContext.UserStats;

            return item.SerializeAsString();
        }

        /// <summary>
        /// Returns false when the phone service is off, when serialization gives null or no bytes,
        /// or when any step throws. It returns true only after the picture has been passed to
        /// SaveImageToMedia.
        /// </summary>
        public static bool StoreDataToTransfer()
        {
            try
            {
                if (!PhoneServiceHelper.IsPhoneServiceEnabled)
                    return false;

                DataTransferItem item = new DataTransferItem();
                item.GameStats = CDContext.GameStats;
                item.UserStats = CDContext.UserStats;

                byte[] serializedBytes = item.SerializeAsBytes();
                if (serializedBytes != null && serializedBytes.Length > 0)
                {
                    // Get the image used to hide the serialized data inside a picture
                    byte[] imageData = null;
                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zenvodor.CrazyDrivingBase.Res.data_transfer.jpg"))
                    {
                        imageData = new byte[s.Length];
                        s.Read(imageData, 0, imageData.Length);
                    }

                    // Append the serialized data to the end of the image 
                    int lastImageIndex = imageData.Length;
                    // Example: a 20,000-byte image and a 3,000-byte payload give a 23,000-byte
                    // array, with the payload starting at index 20,000.
                    Array.Resize<byte>(ref imageData, imageData.Length + serializedBytes.Length);
                    Array.Copy(serializedBytes, 0, imageData, lastImageIndex, serializedBytes.Length);

                    // Save to media
                    using (MemoryStream ms = new MemoryStream(imageData))
                    {
                        PhoneServiceHelper.PhoneService.SaveImageToMedia(ms, DATA_FILE_NAME);
                    }

                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Returns null when no picture is found, when the picture is no longer than the embedded
        /// image, or when a step throws. A payload that fails to decrypt or parse does not give
        /// null: LoadFromBytes then returns a new item with default stats.
        /// </summary>
        public static DataTransferItem LoadDataToTransfer()
        {
            try
            {
                // Get the image from media
                byte[] imageData = PhoneServiceHelper.PhoneService.GetImageByPrefix(DATA_FILE_NAME);
                if (imageData != null)
                {
                    int imageLeaderSize = 0;
                    using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zenvodor.CrazyDrivingBase.Res.data_transfer.jpg"))
                    {
                        imageLeaderSize = (int)s.Length;
                    }

                    // Only the lengths are compared; the leading bytes are never checked against
                    // the image. In the example above, 23,000 - 20,000 leaves 3,000 bytes, copied
                    // from index 20,000.
                    int serializedLength = imageData.Length - imageLeaderSize;
                    if (serializedLength > 0)
                    {
                        // Separate the serialized data from the image
                        byte[] serializedData = new byte[serializedLength];
                        Array.Copy(imageData, imageLeaderSize, serializedData, 0, serializedData.Length);

                        // Return
                        return DataTransferItem.LoadFromBytes(serializedData);
                    }
                }
            }
            catch { }

            return null;
        }


    }
}
