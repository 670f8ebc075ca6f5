// Stand-in for Cocos2D's CCScrollView (GUI extensions): a view of ViewSize onto a container that a vertical drag scrolls; tells its delegate when it scrolled.
using System;

namespace Cocos2D
{
	public enum CCScrollViewDirection
	{
		Horizontal = 0,
		Vertical = 1,
		kCCScrollViewDirectionVertical = Vertical,
		CCScrollViewDirectionVertical = Vertical,
	}

	public interface ICCScrollViewDelegate
	{
		void ScrollViewDidScroll(CCScrollView view);
		void ScrollViewDidZoom(CCScrollView view);
	}

	public class CCScrollView : CCLayer
	{
		const float DragThreshold = 7;
		CCTouch touch;
		CCPoint touchStart;

		public CCScrollView(CCSize viewSize)
		{
			ViewSize = viewSize;
			ContentSize = viewSize;
			Container = new CCNode();
			AddChild(Container);
			Direction = CCScrollViewDirection.Vertical;
			TouchEnabled = true;
		}

		public CCSize ViewSize { get; set; }
		public CCNode Container { get; private set; }
		public CCScrollViewDirection Direction { get; set; }
		public ICCScrollViewDelegate Delegate { get; set; }
		public bool IsDragging { get; private set; }

		public CCPoint ContentOffset
		{
			get { return Container.Position; }
			set
			{
				float min = ViewSize.Height - Container.ContentSize.Height;     // above 0 for a short list: shown from the top
				// Only Y ever moves, whatever Direction says, and the offset is clamped at once,
				// with no bounce or deceleration. Cocos2D's view honours Direction and, being
				// bounceable by default, lets a drag overshoot and springs back.
				Container.Position = new CCPoint(0, Math.Max(min, Math.Min(0, value.Y)));
				if (Delegate != null) Delegate.ScrollViewDidScroll(this);
				OnScrolled();
			}
		}

		protected virtual void OnScrolled() { }

		public override void RegisterWithTouchDispatcher()
		{
			CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, false);
		}

		bool IsVisibleOnScreen()
		{
			for (CCNode n = this; n != null; n = n.Parent) if (!n.Visible) return false;
			return true;
		}

		public override bool TouchBegan(CCTouch t)
		{
			if (touch != null || !IsVisibleOnScreen()) return false;
			var p = ConvertTouchToNodeSpace(t);
			if (p.X < 0 || p.Y < 0 || p.X > ViewSize.Width || p.Y > ViewSize.Height) return false;
			touch = t;
			touchStart = t.Location;
			IsDragging = false;
			return true;
		}

		public override void TouchMoved(CCTouch t)
		{
			if (t != touch) return;
			if (!IsDragging && Math.Abs(t.Location.Y - touchStart.Y) < DragThreshold) return;
			IsDragging = true;
			ContentOffset = new CCPoint(0, ContentOffset.Y + t.Location.Y - t.PreviousLocation.Y);
		}

		public override void TouchEnded(CCTouch t)
		{
			if (t == touch) touch = null;
		}

		public override void TouchCancelled(CCTouch t)
		{
			if (t == touch) touch = null;
		}
	}
}
