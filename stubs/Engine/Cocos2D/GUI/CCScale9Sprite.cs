// Stand-in for Cocos2D's CCScale9Sprite and CCScale9SpriteFile (GUI extensions): an image stretched to its content size; drawn as "sprite <file>".
namespace Cocos2D
{
	public class CCScale9Sprite : CCNodeRGBA
	{
		public CCScale9Sprite()
		{
			AnchorPoint = new CCPoint(0.5f, 0.5f);
		}

		public CCTexture2D Texture { get; protected set; }
		public string TextureFile { get; protected set; }
		public CCRect CapInsets { get; set; }

		public override void Draw()
		{
			if (Opacity > 0 && Texture != null) CCDrawManager.Record("sprite " + TextureFile, WorldBox());
		}
	}

	public class CCScale9SpriteFile : CCScale9Sprite
	{
		public CCScale9SpriteFile(string file)
		{
			Texture = CCTextureCache.SharedTextureCache.AddImage(file);
			TextureFile = file;
			ContentSize = Texture.ContentSize;
			CapInsets = new CCRect(0, 0, ContentSize.Width, ContentSize.Height);
		}
	}
}
