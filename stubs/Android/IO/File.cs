// Stand-in for Java.IO.File as Context.FilesDir returns it: a folder path.
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; private set; }
		public override string ToString() { return AbsolutePath; }
	}
}
