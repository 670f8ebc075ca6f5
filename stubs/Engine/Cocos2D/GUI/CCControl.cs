// Stand-in for Cocos2D's CCControl (GUI extensions): a touchable control with a state, targets for its events, and one "control <Type> <title> [image]" line when drawn (its own parts are not drawn separately).
using System;
using System.Collections.Generic;

namespace Cocos2D
{
	[Flags]
	public enum CCControlState { Normal = 1, Highlighted = 2, Disabled = 4, Selected = 8 }

	[Flags]
	public enum CCControlEvent { ValueChanged = 1 << 8 }

	public class CCControl : CCLayerRGBA
	{
		public const int DefaultTouchPriority = 1;

		readonly List<KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>> targets = new List<KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>>();
		bool enabled = true, selected, highlighted;

		/// <summary>Child nodes that make up the control itself (not drawn as lines of their own).</summary>
		protected readonly HashSet<CCNode> Parts = new HashSet<CCNode>();

		public CCControl()
		{
			IgnoreAnchorPointForPosition = false;
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			ContentSize = CCSize.Zero;
			State = CCControlState.Normal;
			TouchEnabled = true;
		}

		public virtual CCControlState State { get; set; }

		public virtual bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				State = value ? CCControlState.Normal : CCControlState.Disabled;
				NeedsLayout();
			}
		}

		public virtual bool Selected
		{
			get { return selected; }
			set
			{
				selected = value;
				NeedsLayout();
			}
		}

		public virtual bool Highlighted
		{
			get { return highlighted; }
			set
			{
				highlighted = value;
				NeedsLayout();
			}
		}

		public virtual void NeedsLayout() { }

		public override void RegisterWithTouchDispatcher()
		{
			CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, DefaultTouchPriority, true);
		}

		public virtual bool IsTouchInside(CCTouch touch)
		{
			var p = Parent != null ? Parent.ConvertToNodeSpace(touch.Location) : touch.Location;
			return BoundingBox.ContainsPoint(p);
		}

		public bool HasVisibleParents()
		{
			for (var p = Parent; p != null; p = p.Parent) if (!p.Visible) return false;
			return true;
		}

		/// <summary>Whether a touch may start on this control: enabled, visible (with all its parents) and inside.</summary>
		protected bool AcceptsTouch(CCTouch touch)
		{
			return Enabled && Visible && HasVisibleParents() && IsTouchInside(touch);
		}

		public virtual void AddTargetWithActionForControlEvents(object target, Action<object, CCControlEvent> action, CCControlEvent controlEvents)
		{
			targets.Add(new KeyValuePair<CCControlEvent, Action<object, CCControlEvent>>(controlEvents, action));
		}

		public virtual void SendActionsForControlEvents(CCControlEvent controlEvents)
		{
			foreach (var t in targets.ToArray())
				if ((t.Key & controlEvents) != 0) t.Value(this, controlEvents);
		}

		/// <summary>The text shown after the control's type name in the frame line.</summary>
		protected virtual string FrameTitle { get { return ""; } }

		/// <summary>The control's image (a button's background), printed after the title when there is one.</summary>
		protected virtual string FrameImage { get { return null; } }

		public override void Visit()
		{
			if (!Visible) return;
			CCDrawManager.Record("control " + GetType().Name + " " + CCDrawManager.Quote(FrameTitle) + (FrameImage != null ? " " + FrameImage : ""), WorldBox());
			foreach (var c in Children.ToArray())
				if (!Parts.Contains(c)) c.Visit();
		}
	}
}
