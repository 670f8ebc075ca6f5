using System.IO;

namespace Zenvodor.Common.Common
{
    /// <summary>
    /// Files kept by folder and name in the app's private files folder. A missing file does not
    /// exist and reads as null; writing creates the folder and replaces the file.
    /// </summary>
    public static class StorageEngine
    {
        private static string GetPath(string folder, string fileName)
        {
            return Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, folder, fileName);
        }

        public static bool FileExists(string folder, string fileName)
        {
            return File.Exists(GetPath(folder, fileName));
        }

        public static byte[] ReadFile(string folder, string fileName)
        {
            string path = GetPath(folder, fileName);
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public static void WriteFile(string folder, string fileName, byte[] data)
        {
            string path = GetPath(folder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        public static void DeleteFile(string folder, string fileName)
        {
            File.Delete(GetPath(folder, fileName));
        }
    }
}
