// Stand-in for Cocos2D's CCTexture2D and CCTextureCache: textures loaded once by name from the Content files (size from the PNG header; a missing file throws).
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Cocos2D
{
	public class CCTexture2D
	{
		public CCTexture2D(Texture2D texture, string name)
		{
			XNATexture = texture;
			Name = name;
		}

		public Texture2D XNATexture { get; private set; }
		public string Name { get; private set; }
		public int PixelsWide { get { return XNATexture.Width; } }
		public int PixelsHigh { get { return XNATexture.Height; } }
		public CCSize ContentSize { get { return new CCSize(PixelsWide, PixelsHigh); } }
	}

	public class CCTextureCache
	{
		static CCTextureCache shared;
		readonly Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>();

		public static CCTextureCache SharedTextureCache { get { return shared ?? (shared = new CCTextureCache()); } }

		public CCTexture2D AddImage(string fileName)
		{
			string key = fileName.EndsWith(".png") ? fileName.Substring(0, fileName.Length - 4) : fileName;
			lock (textures)
			{
				CCTexture2D tex;
				if (textures.TryGetValue(key, out tex)) return tex;
				tex = new CCTexture2D(CCContentManager.SharedContentManager.Load<Texture2D>(fileName), key);
				textures[key] = tex;
				return tex;
			}
		}

		public void RemoveTextureForKey(string key) { lock (textures) textures.Remove(key); }
		/// <summary>
		/// Cocos2D removes only the textures nothing else holds; this stub drops every texture, as
		/// RemoveAllTextures does.
		/// </summary>
		public void RemoveUnusedTextures() { lock (textures) textures.Clear(); }
		public void RemoveAllTextures() { lock (textures) textures.Clear(); }
	}
}
