// Stand-in for Cocos2D's interval actions: CCSequence, CCDelayTime, CCMoveTo, CCScaleTo, CCRotateBy, CCRepeat, CCRepeatForever, CCAnimate; each really changes its target over time and ends on the exact end value.
using System.Linq;

namespace Cocos2D
{
	public class CCSequence : CCActionInterval
	{
		readonly CCFiniteTimeAction[] actions;
		int index, run;
		bool started;

		public CCSequence(params CCFiniteTimeAction[] actions) : base(actions.Sum(a => a.Duration)) { this.actions = actions; }

		public override void StartWithTarget(CCNode target)
		{
			base.StartWithTarget(target);
			index = 0;
			started = false;
			run++;
		}

		public override void Stop()
		{
			if (started && index < actions.Length) actions[index].Stop();
			started = false;
			base.Stop();
		}

		public override void Update(float t)
		{
			float now = t * Duration, start = 0;
			int thisRun = run;
			for (int i = 0; i < index; i++) start += actions[i].Duration;
			while (index < actions.Length && Target != null)
			{
				var a = actions[index];
				if (!started) { a.StartWithTarget(Target); started = true; }
				float end = start + a.Duration;
				if (t >= 1 || now >= end)
				{
					a.Update(1);
					if (run != thisRun) return;
					a.Stop();
					started = false;
					index++;
					start = end;
				}
				else
				{
					a.Update(a.Duration <= 0 ? 1 : (now - start) / a.Duration);
					return;
				}
			}
		}
	}

	public class CCDelayTime : CCActionInterval
	{
		public CCDelayTime(float duration) : base(duration) { }
	}

	public class CCMoveTo : CCActionInterval
	{
		readonly CCPoint end;
		CCPoint start;

		public CCMoveTo(float duration, CCPoint position) : base(duration) { end = position; }

		public override void StartWithTarget(CCNode target) { base.StartWithTarget(target); start = target.Position; }
		public override void Update(float t) { if (Target != null) Target.Position = t >= 1 ? end : start + (end - start) * t; }
	}

	public class CCScaleTo : CCActionInterval
	{
		readonly float endX, endY;
		float startX, startY;

		public CCScaleTo(float duration, float scale) : base(duration) { endX = endY = scale; }

		public override void StartWithTarget(CCNode target) { base.StartWithTarget(target); startX = target.ScaleX; startY = target.ScaleY; }

		public override void Update(float t)
		{
			if (Target == null) return;
			Target.ScaleX = t >= 1 ? endX : startX + (endX - startX) * t;
			Target.ScaleY = t >= 1 ? endY : startY + (endY - startY) * t;
		}
	}

	public class CCRotateBy : CCActionInterval
	{
		readonly float delta;
		float start;

		public CCRotateBy(float duration, float deltaAngle) : base(duration) { delta = deltaAngle; }

		public override void StartWithTarget(CCNode target) { base.StartWithTarget(target); start = target.Rotation; }
		public override void Update(float t) { if (Target != null) Target.Rotation = start + delta * t; }
	}

	public class CCRepeat : CCActionInterval
	{
		readonly CCFiniteTimeAction inner;
		readonly uint times;
		uint done;

		public CCRepeat(CCFiniteTimeAction action, uint times) : base(action.Duration * times) { inner = action; this.times = times; }

		public override bool IsDone { get { return done >= times; } }

		public override void StartWithTarget(CCNode target)
		{
			base.StartWithTarget(target);
			done = 0;
			inner.StartWithTarget(target);
		}

		public override void Stop()
		{
			if (done < times) inner.Stop();
			base.Stop();
		}

		public override void Update(float t)
		{
			float pos = t * times;
			while (done < times && (t >= 1 || pos >= done + 1))
			{
				inner.Update(1);
				inner.Stop();
				done++;
				if (Target == null) return;
				if (done < times) inner.StartWithTarget(Target);
			}
			if (done < times) inner.Update(pos - done);
		}
	}

	public class CCRepeatForever : CCActionInterval
	{
		readonly CCActionInterval inner;

		public CCRepeatForever(CCActionInterval action) { inner = action; }

		public override bool IsDone { get { return false; } }

		public override void StartWithTarget(CCNode target)
		{
			base.StartWithTarget(target);
			inner.StartWithTarget(target);
		}

		public override void Stop()
		{
			inner.Stop();
			base.Stop();
		}

		public override void Step(float dt)
		{
			inner.Step(dt);
			// The inner action restarts without the time it ran past its end, and its next step is
			// a first tick that adds no time; Cocos2D carries that excess into the new run.
			if (inner.IsDone && Target != null)
			{
				inner.Stop();
				inner.StartWithTarget(Target);
			}
		}
	}

	public class CCAnimate : CCActionInterval
	{
		readonly CCAnimation animation;

		public CCAnimate(CCAnimation animation) : base(animation.Duration) { this.animation = animation; }

		public override void Update(float t)
		{
			var sprite = Target as CCSprite;
			int n = animation.Frames.Count;
			if (sprite == null || n == 0) return;
			// Frames share the time equally: with 4 frames, t 0.6 gives (int)2.4, frame 2, and t 1
			// is held at frame 3; Cocos2D splits the time by each frame's delay and can restore
			// the original frame on stop.
			sprite.DisplayFrame = animation.Frames[System.Math.Min(n - 1, (int)(t * n))];
		}
	}
}
