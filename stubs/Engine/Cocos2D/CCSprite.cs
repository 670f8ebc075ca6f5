// Stand-in for Cocos2D's CCSprite: an image from a content file or a sprite frame; its content size is the image (or texture rect) size; drawn as "sprite <name>".
namespace Cocos2D
{
	public class CCSprite : CCNodeRGBA
	{
		CCSpriteFrame frame;

		public CCSprite()
		{
			AnchorPoint = new CCPoint(0.5f, 0.5f);
		}

		public CCSprite(string fileName) : this() { InitWithFile(fileName); }
		public CCSprite(CCSpriteFrame spriteFrame) : this() { DisplayFrame = spriteFrame; }
		public CCSprite(CCTexture2D texture) : this() { InitWithTexture(texture); }

		public CCTexture2D Texture { get; private set; }
		public CCRect TextureRect { get; private set; }

		/// <summary>The content name the sprite was made from (null for a sprite frame).</summary>
		public string TextureFile { get; private set; }

		/// <summary>Re-initialises the sprite with a new image; the content size becomes the image size.</summary>
		public virtual bool InitWithFile(string fileName)
		{
			InitWithTexture(CCTextureCache.SharedTextureCache.AddImage(fileName));
			TextureFile = fileName;
			return true;
		}

		public virtual bool InitWithTexture(CCTexture2D texture)
		{
			Texture = texture;
			frame = null;
			TextureFile = null;
			SetTextureRect(new CCRect(0, 0, texture.PixelsWide, texture.PixelsHigh));
			return true;
		}

		public virtual CCSpriteFrame DisplayFrame
		{
			get { return frame; }
			set
			{
				frame = value;
				Texture = value.Texture;
				TextureFile = null;
				SetTextureRect(value.Rect);
			}
		}

		public void SetTextureRect(CCRect rect)
		{
			TextureRect = rect;
			ContentSize = rect.Size;
		}

		internal string DisplayName { get { return TextureFile ?? (frame != null ? frame.DisplayName : Texture != null ? Texture.Name : ""); } }

		public override void Draw()
		{
			if (Opacity > 0 && Texture != null) CCDrawManager.Record("sprite " + DisplayName, WorldBox());
		}
	}
}
