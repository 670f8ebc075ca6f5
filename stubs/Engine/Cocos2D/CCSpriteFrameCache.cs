// Stand-in for Cocos2D's sprite frames: CCSpriteFrame, CCSpriteFrameCache and CCSpriteSheet reading frame names and rectangles from a .plist (TexturePacker/cocos2d format) in the Content files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Cocos2D
{
	public class CCSpriteFrame
	{
		public CCSpriteFrame(CCTexture2D texture, CCRect rect)
		{
			Texture = texture;
			Rect = rect;
		}

		public CCTexture2D Texture { get; private set; }
		public CCRect Rect { get; private set; }

		/// <summary>The frame's name in its sheet (null for a frame made from a texture and a rectangle).</summary>
		public string Name { get; internal set; }

		internal string DisplayName { get { return Name ?? Texture.Name; } }

		/// <summary>Reads the frames of a .plist: name -> rectangle ("frame" as {{x,y},{w,h}}, or x/y/width/height).</summary>
		internal static Dictionary<string, CCSpriteFrame> ReadPlist(string plistFile, string textureFile)
		{
			string path = CCContentManager.SharedContentManager.FindFile(plistFile, ".plist");
			var root = ReadDict(XDocument.Load(path).Root.Element("dict"));
			if (textureFile == null)
			{
				object meta, texName;
				if (root.TryGetValue("metadata", out meta) && ((Dictionary<string, object>)meta).TryGetValue("textureFileName", out texName))
					textureFile = Path.Combine(Path.GetDirectoryName(plistFile), (string)texName).Replace('\\', '/');
				else
					textureFile = plistFile.EndsWith(".plist") ? plistFile.Substring(0, plistFile.Length - 6) : plistFile;
			}
			var texture = CCTextureCache.SharedTextureCache.AddImage(textureFile);
			var frames = new Dictionary<string, CCSpriteFrame>();
			foreach (var f in (Dictionary<string, object>)root["frames"])
			{
				var d = (Dictionary<string, object>)f.Value;
				CCRect rect;
				object frame;
				// Only the rectangle is read; the rotated, offset and sourceSize keys, which
				// Cocos2D uses for rotated or trimmed frames, are ignored.
				if (d.TryGetValue("frame", out frame) || d.TryGetValue("textureRect", out frame))
				{
					var n = ((string)frame).Replace("{", "").Replace("}", "").Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					rect = new CCRect(n[0], n[1], n[2], n[3]);
				}
				else
					rect = new CCRect(Num(d["x"]), Num(d["y"]), Num(d["width"]), Num(d["height"]));
				frames[f.Key] = new CCSpriteFrame(texture, rect) { Name = f.Key };
			}
			return frames;
		}

		static float Num(object o) { return float.Parse((string)o, CultureInfo.InvariantCulture); }

		static Dictionary<string, object> ReadDict(XElement dict)
		{
			var result = new Dictionary<string, object>();
			var items = dict.Elements().ToList();
			for (int i = 0; i + 1 < items.Count; i += 2)
			{
				var v = items[i + 1];
				result[items[i].Value] = v.Name.LocalName == "dict" ? ReadDict(v) : v.Name.LocalName == "true" ? "true" : v.Name.LocalName == "false" ? "false" : (object)v.Value;
			}
			return result;
		}

		/// <summary>Finds a frame by name, with or without a file extension.</summary>
		internal static CCSpriteFrame Lookup(Dictionary<string, CCSpriteFrame> frames, string name)
		{
			CCSpriteFrame f;
			// Cocos2D's cache matches only the exact key or an alias; this also tries name plus
			// ".png", then the first frame whose name without extension equals name.
			if (frames.TryGetValue(name, out f) || frames.TryGetValue(name + ".png", out f)) return f;
			return frames.Values.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == name);
		}
	}

	public class CCSpriteFrameCache
	{
		static CCSpriteFrameCache shared;
		readonly Dictionary<string, CCSpriteFrame> frames = new Dictionary<string, CCSpriteFrame>();

		public static CCSpriteFrameCache SharedSpriteFrameCache { get { return shared ?? (shared = new CCSpriteFrameCache()); } }

		public void AddSpriteFramesWithFile(string plist)
		{
			var read = CCSpriteFrame.ReadPlist(plist, null);
			lock (frames) foreach (var f in read) frames[f.Key] = f.Value;
		}

		public CCSpriteFrame SpriteFrameByName(string name) { lock (frames) return CCSpriteFrame.Lookup(frames, name); }

		public void RemoveSpriteFrames() { lock (frames) frames.Clear(); }
	}

	public class CCSpriteSheet
	{
		readonly Dictionary<string, CCSpriteFrame> frames;

		public CCSpriteSheet(string plistFile, string textureFile) { frames = CCSpriteFrame.ReadPlist(plistFile, textureFile); }

		public CCSpriteFrame SpriteFrameByName(string name)
		{
			var f = CCSpriteFrame.Lookup(frames, name);
			if (f == null) throw new ArgumentException("Sprite frame not found: " + name);
			return f;
		}
	}
}
