// Stand-in for Cocos2D's CCTouchDispatcher: targeted delegates in priority order (lower first); a delegate whose TouchBegan claims a touch gets its moves and end, and a swallowing one keeps it from the delegates after it.
using System.Collections.Generic;

namespace Cocos2D
{
	public interface ICCTargetedTouchDelegate
	{
		bool TouchBegan(CCTouch touch);
		void TouchMoved(CCTouch touch);
		void TouchEnded(CCTouch touch);
		void TouchCancelled(CCTouch touch);
	}

	public class CCTouchDispatcher
	{
		class Handler
		{
			public ICCTargetedTouchDelegate Delegate;
			public int Priority;
			public bool Swallows, Removed;
			public readonly HashSet<CCTouch> Claimed = new HashSet<CCTouch>();
		}

		readonly List<Handler> handlers = new List<Handler>();

		/// <summary>False while a scene transition runs: touches are not dispatched.</summary>
		public bool IsDispatchEvents { get; set; } = true;

		public void AddTargetedDelegate(ICCTargetedTouchDelegate target, int priority, bool swallowsTouches)
		{
			RemoveDelegate(target);
			int i = 0;
			while (i < handlers.Count && handlers[i].Priority < priority) i++;
			handlers.Insert(i, new Handler { Delegate = target, Priority = priority, Swallows = swallowsTouches });
		}

		public void RemoveDelegate(ICCTargetedTouchDelegate target)
		{
			var h = handlers.Find(x => x.Delegate == target);
			if (h == null) return;
			h.Removed = true;
			handlers.Remove(h);
		}

		public void RemoveAllDelegates()
		{
			foreach (var h in handlers) h.Removed = true;
			handlers.Clear();
		}

		internal void TouchesBegan(CCTouch touch)
		{
			if (!IsDispatchEvents) return;
			foreach (var h in handlers.ToArray())
			{
				if (h.Removed) continue;
				if (h.Delegate.TouchBegan(touch))
				{
					h.Claimed.Add(touch);
					if (h.Swallows) break;
				}
			}
		}

		internal void TouchesMoved(CCTouch touch) { Dispatch(touch, 1); }
		internal void TouchesEnded(CCTouch touch) { Dispatch(touch, 2); }
		internal void TouchesCancelled(CCTouch touch) { Dispatch(touch, 3); }

		void Dispatch(CCTouch touch, int kind)
		{
			foreach (var h in handlers.ToArray())
			{
				if (h.Removed || !h.Claimed.Contains(touch)) continue;
				if (kind != 1) h.Claimed.Remove(touch);
				// Cocos2D drops every touch event while dispatch is off; here only moves are held
				// back, and an end or cancel still reaches a delegate that claimed the touch.
				if (!IsDispatchEvents && kind == 1) continue;
				if (kind == 1) h.Delegate.TouchMoved(touch);
				else if (kind == 2) h.Delegate.TouchEnded(touch);
				else h.Delegate.TouchCancelled(touch);
				if (h.Swallows) break;
			}
		}
	}
}
