using System.IO;
using System.Linq;
using Android.Media;

namespace Zenvodor.Common.Services.PhoneService
{
    /// <summary>
    /// The phone's pictures: saving a picture and finding one again by the start of its name.
    /// </summary>
    public class MediaService
    {
        public void SaveImageToMedia(Stream data, string name)
        {
            Pictures.Save(name, data);
        }

        /// <summary>
        /// The bytes of the last picture whose name starts with the prefix; null when none.
        /// </summary>
        public byte[] GetImageByPrefix(string prefix)
        {
            string path = Pictures.Find(prefix).LastOrDefault();
            return path != null ? File.ReadAllBytes(path) : null;
        }
    }

    public static class PhoneServiceHelper
    {
        private static readonly MediaService phoneService = new MediaService();

        public static bool IsPhoneServiceEnabled
        {
            get { return true; }
        }

        public static MediaService PhoneService
        {
            get { return phoneService; }
        }
    }
}
