// Stand-in for Cocos2D's CCNodeRGBA and CCLayerRGBA: nodes with a colour and an opacity.
namespace Cocos2D
{
	public class CCNodeRGBA : CCNode
	{
		public CCNodeRGBA()
		{
			Color = CCColor3B.White;
			Opacity = 255;
		}

		public virtual CCColor3B Color { get; set; }
		public virtual byte Opacity { get; set; }
	}

	public class CCLayerRGBA : CCLayer
	{
		public CCLayerRGBA()
		{
			Color = CCColor3B.White;
			Opacity = 255;
		}

		public virtual CCColor3B Color { get; set; }
		public virtual byte Opacity { get; set; }
	}
}
