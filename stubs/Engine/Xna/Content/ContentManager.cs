// Stand-in for XNA's ContentManager: finds content files under <app folder>/<RootDirectory>; loads textures (size from the PNG header). A missing file throws ContentLoadException.
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
	public class ContentLoadException : Exception
	{
		public ContentLoadException(string message) : base(message) { }
	}

	public class ContentManager : IDisposable
	{
		public ContentManager(IServiceProvider serviceProvider) : this(serviceProvider, "Content") { }
		public ContentManager(IServiceProvider serviceProvider, string rootDirectory) { ServiceProvider = serviceProvider; RootDirectory = rootDirectory; }

		public IServiceProvider ServiceProvider { get; private set; }
		public string RootDirectory { get; set; }

		/// <summary>The full path of a content file: the name as given, or with one of the extensions; throws when there is none.</summary>
		public string FindFile(string assetName, params string[] extensions)
		{
			string basePath = Path.Combine(AppContext.BaseDirectory, RootDirectory ?? "", assetName.Replace('\\', '/'));
			if (File.Exists(basePath)) return basePath;
			foreach (var ext in extensions)
				if (File.Exists(basePath + ext)) return basePath + ext;
			throw new ContentLoadException("Could not load " + assetName + " asset as a non-content file!");
		}

		public virtual T Load<T>(string assetName)
		{
			if (typeof(T) == typeof(Texture2D))
				return (T)(object)Texture2D.FromPngFile(FindFile(assetName, ".png"), assetName);
			throw new ContentLoadException("Cannot load " + assetName + " as " + typeof(T).Name);
		}

		public virtual void Unload() { }
		public void Dispose() { }
	}
}
