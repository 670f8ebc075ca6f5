// Stand-in for Cocos2D's ease actions (CCEaseElasticOut, CCEaseBackIn, CCEaseBackOut, CCEaseExponentialOut): run the inner action along an easing curve that ends exactly at 1.
using System;

namespace Cocos2D
{
	public class CCActionEase : CCActionInterval
	{
		protected readonly CCActionInterval Inner;

		public CCActionEase(CCActionInterval action) : base(action.Duration) { Inner = action; }

		public override void StartWithTarget(CCNode target) { base.StartWithTarget(target); Inner.StartWithTarget(target); }
		public override void Stop() { Inner.Stop(); base.Stop(); }
		public override void Update(float t) { Inner.Update(t >= 1 ? 1 : t <= 0 ? 0 : Ease(t)); }
		protected virtual float Ease(float t) { return t; }
	}

	public class CCEaseElasticOut : CCActionEase
	{
		public CCEaseElasticOut(CCActionInterval action) : base(action) { }
		protected override float Ease(float t)
		{
			// The period is fixed at Cocos2D's default of 0.3; Cocos2D's CCEaseElasticOut also
			// takes it as a constructor argument.
			const float period = 0.3f;
			return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - period / 4) * Math.PI * 2 / period) + 1);
		}
	}

	public class CCEaseBackIn : CCActionEase
	{
		public CCEaseBackIn(CCActionInterval action) : base(action) { }
		protected override float Ease(float t) { const float s = 1.70158f; return t * t * ((s + 1) * t - s); }
	}

	public class CCEaseBackOut : CCActionEase
	{
		public CCEaseBackOut(CCActionInterval action) : base(action) { }
		protected override float Ease(float t) { const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; }
	}

	public class CCEaseExponentialOut : CCActionEase
	{
		public CCEaseExponentialOut(CCActionInterval action) : base(action) { }
		protected override float Ease(float t) { return (float)(1 - Math.Pow(2, -10 * t)); }
	}
}
