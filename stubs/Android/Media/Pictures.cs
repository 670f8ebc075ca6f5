// Stand-in for the phone's media library: pictures are files in the Pictures folder under the app's files folder.
using System.IO;
using System.Linq;

namespace Android.Media
{
	public static class Pictures
	{
		public static string Folder
		{
			get { return Directory.CreateDirectory(Path.Combine(Android.App.Host.DataDir, "Pictures")).FullName; }
		}

		/// <summary>Saves the picture as name.jpg and returns its path.</summary>
		public static string Save(string name, Stream data)
		{
			string path = Path.Combine(Folder, name + ".jpg");
			using (var file = File.Create(path))
				data.CopyTo(file);
			return path;
		}

		/// <summary>Paths of the pictures whose file name starts with the prefix.</summary>
		public static string[] Find(string namePrefix)
		{
			return Directory.GetFiles(Folder).Where(f => Path.GetFileName(f).StartsWith(namePrefix)).OrderBy(f => f).ToArray();
		}
	}
}
