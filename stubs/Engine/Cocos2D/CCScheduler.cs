// Stand-in for Cocos2D's CCScheduler: calls Update(dt) of nodes that asked for it every frame and the scheduled selectors with the real elapsed time; targets are paused while off stage.
using System;
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCScheduler
	{
		class Timer
		{
			public CCNode Target;
			public Action<float> Selector;
			public float Interval, Delay, Elapsed;
			public uint Repeat, Fired;
			public bool UseDelay, Removed;
		}

		readonly List<CCNode> updates = new List<CCNode>();
		readonly List<Timer> timers = new List<Timer>();
		readonly HashSet<CCNode> paused = new HashSet<CCNode>();

		internal void ScheduleUpdate(CCNode target, bool pausedTarget)
		{
			lock (timers)
			{
				// Cocos2D orders update targets by priority; here updates run in the order targets
				// were first scheduled, and a repeat call can only add the target to the paused
				// set.
				if (!updates.Contains(target)) updates.Add(target);
				if (pausedTarget) paused.Add(target);
			}
		}

		internal void Schedule(CCNode target, Action<float> selector, float interval, uint repeat, float delay, bool pausedTarget)
		{
			lock (timers) ScheduleLocked(target, selector, interval, repeat, delay, pausedTarget);
		}

		void ScheduleLocked(CCNode target, Action<float> selector, float interval, uint repeat, float delay, bool pausedTarget)
		{
			foreach (var t in timers)
				if (!t.Removed && t.Target == target && t.Selector == selector)
				{
					t.Interval = interval; t.Repeat = repeat; t.Delay = delay;
					return;
				}
			timers.Add(new Timer { Target = target, Selector = selector, Interval = interval, Repeat = repeat, Delay = delay, UseDelay = delay > 0 });
			if (pausedTarget) paused.Add(target);
		}

		internal void Unschedule(CCNode target, Action<float> selector)
		{
			lock (timers)
			{
				foreach (var t in timers) if (t.Target == target && t.Selector == selector) t.Removed = true;
				timers.RemoveAll(t => t.Removed);
			}
		}

		internal void UnscheduleAll(CCNode target)
		{
			lock (timers)
			{
				foreach (var t in timers) if (t.Target == target) t.Removed = true;
				timers.RemoveAll(t => t.Removed);
				updates.Remove(target);
				paused.Remove(target);
			}
		}

		internal void PauseTarget(CCNode target) { lock (timers) paused.Add(target); }
		internal void ResumeTarget(CCNode target) { lock (timers) paused.Remove(target); }

		/// <summary>One frame; other threads that schedule wait for it (callbacks may re-enter).</summary>
		public void Update(float dt)
		{
			lock (timers) UpdateLocked(dt);
		}

		void UpdateLocked(float dt)
		{
			foreach (var n in updates.ToArray())
				if (!paused.Contains(n) && updates.Contains(n)) n.Update(dt);
			foreach (var t in timers.ToArray())
			{
				if (t.Removed || paused.Contains(t.Target)) continue;
				t.Elapsed += dt;
				if (t.UseDelay)
				{
					if (t.Elapsed < t.Delay) continue;
					t.UseDelay = false;
				}
				else if (t.Elapsed < t.Interval) continue;
				float elapsed = t.Elapsed;
				t.Elapsed = 0;
				if (t.Repeat != uint.MaxValue && t.Fired++ >= t.Repeat) t.Removed = true;
				t.Selector(elapsed);
			}
			timers.RemoveAll(t => t.Removed);
		}
	}
}
