// Stand-in for Cocos2D's CCLabelBMFont: a text label measured from its BMFont (.fnt, text format: common lineHeight, char id/xadvance); an optional width wraps lines at spaces; drawn as label "<text>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Cocos2D
{
	public class CCLabelBMFont : CCNodeRGBA
	{
		class Font
		{
			public float LineHeight;
			public readonly Dictionary<int, float> Advance = new Dictionary<int, float>();
		}

		static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();
		Font font;
		string text = "";
		float width;

		public CCLabelBMFont()
		{
			AnchorPoint = new CCPoint(0.5f, 0.5f);
		}

		public CCLabelBMFont(string text, string fntFile) : this(text, fntFile, 0) { }

		public CCLabelBMFont(string text, string fntFile, float width) : this()
		{
			InitWithString(text, fntFile, width);
		}

		public string FntFile { get; private set; }

		public virtual bool InitWithString(string text, string fntFile, float width)
		{
			FntFile = fntFile;
			font = LoadFont(fntFile);
			this.width = width;
			SetString(text, true);
			return true;
		}

		public virtual string Text
		{
			get { return text; }
			set { SetString(value, true); }
		}

		public virtual void SetString(string newText, bool needUpdateLabel)
		{
			text = newText ?? "";
			if (needUpdateLabel) UpdateLabel();
		}

		/// <summary>The lines the text is laid out in (wrapped at the width, when one was given).</summary>
		public string[] Lines { get; private set; }

		protected virtual void UpdateLabel()
		{
			var lines = new List<string>();
			foreach (var raw in text.Split('\n'))
			{
				if (width <= 0) { lines.Add(raw); continue; }
				string line = "";
				foreach (var word in raw.Split(' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (line.Length > 0 && Measure(candidate) > width) { lines.Add(line); line = word; }
					else line = candidate;
				}
				lines.Add(line);
			}
			Lines = lines.ToArray();
			float w = 0;
			foreach (var l in Lines) w = Math.Max(w, Measure(l));
			ContentSize = new CCSize(w, font.LineHeight * Lines.Length);
		}

		/// <summary>
		/// Width is only the sum of xadvance values, so kerning is ignored and characters missing
		/// from the font add nothing, unlike Cocos2D, which also applies the kerning pairs from the
		/// .fnt file.
		/// </summary>
		float Measure(string s)
		{
			float w = 0, adv;
			foreach (char c in s) if (font.Advance.TryGetValue(c, out adv)) w += adv;
			return w;
		}

		static Font LoadFont(string fntFile)
		{
			lock (fonts)
			{
				Font f;
				if (fonts.TryGetValue(fntFile, out f)) return f;
				f = new Font();
				// Only the common and char lines are read and no page texture is loaded, unlike
				// Cocos2D, which builds the label from glyph sprites on that texture.
				foreach (var line in File.ReadAllLines(CCContentManager.SharedContentManager.FindFile(fntFile, ".fnt")))
				{
					if (line.StartsWith("common "))
						f.LineHeight = Value(line, "lineHeight");
					else if (line.StartsWith("char "))
						f.Advance[(int)Value(line, "id")] = Value(line, "xadvance");
				}
				fonts[fntFile] = f;
				return f;
			}
		}

		static float Value(string line, string key)
		{
			var m = Regex.Match(line, @"\b" + key + @"=(-?[0-9.]+)");
			return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0;
		}

		public override void Draw()
		{
			if (Opacity > 0 && text.Length > 0) CCDrawManager.Record("label " + CCDrawManager.Quote(text), WorldBox());
		}
	}
}
