// Stand-in for Cocos2D's CCAnimation: frames shown one after another by CCAnimate.
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCAnimation
	{
		public CCAnimation(List<CCSpriteFrame> frames, float delayPerUnit)
		{
			Frames = new List<CCSpriteFrame>(frames);
			DelayPerUnit = delayPerUnit;
		}

		public List<CCSpriteFrame> Frames { get; private set; }
		public float DelayPerUnit { get; private set; }
		public float Duration { get { return Frames.Count * DelayPerUnit; } }
	}
}
