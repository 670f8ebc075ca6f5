// Stand-in for Cocos2D's CCLayer: a screen-sized node that ignores its anchor for position and calls the virtual Init() from its constructor.
namespace Cocos2D
{
	public class CCLayer : CCNode
	{
		public CCLayer()
		{
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			IgnoreAnchorPointForPosition = true;
			ContentSize = CCDirector.SharedDirector.WinSize;
			Init();
		}
	}
}
