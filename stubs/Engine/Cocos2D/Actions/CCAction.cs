// Stand-in for Cocos2D's action bases (CCAction, CCFiniteTimeAction, CCActionInterval, CCActionInstant): an action bound to a target, stepped by the action manager until done; starting it again restarts it.
using System;

namespace Cocos2D
{
	public class CCAction
	{
		public CCNode Target { get; protected set; }
		public int Tag { get; set; }

		public virtual bool IsDone { get { return true; } }
		public virtual void StartWithTarget(CCNode target) { Target = target; }
		public virtual void Stop() { Target = null; }
		public virtual void Step(float dt) { }

		/// <summary>Applies progress t (0..1).</summary>
		public virtual void Update(float t) { }
	}

	public class CCFiniteTimeAction : CCAction
	{
		public float Duration { get; protected set; }
	}

	public class CCActionInterval : CCFiniteTimeAction
	{
		float elapsed;
		bool firstTick;

		protected CCActionInterval() { }
		public CCActionInterval(float duration) { Duration = duration; }

		public float Elapsed { get { return elapsed; } }
		public override bool IsDone { get { return elapsed >= Duration; } }

		public override void StartWithTarget(CCNode target)
		{
			base.StartWithTarget(target);
			elapsed = 0;
			firstTick = true;
		}

		public override void Step(float dt)
		{
			if (firstTick) firstTick = false; else elapsed += dt;
			Update(Duration <= 0 ? 1 : Math.Min(1, elapsed / Duration));
		}
	}

	public class CCActionInstant : CCFiniteTimeAction
	{
		public override bool IsDone { get { return true; } }
		public override void Step(float dt) { Update(1); }
	}
}
