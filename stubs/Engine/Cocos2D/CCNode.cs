// Stand-in for Cocos2D's CCNode (cocos2d-xna): the node tree (children by z-order, tags, parent chain), transform, enter/exit lifecycle, scheduling, actions and targeted touches.
using System;
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCNode : ICCTargetedTouchDelegate
	{
		const int kCCNodeTagInvalid = -1;
		static int arrivalCounter;

		readonly List<CCNode> children = new List<CCNode>();
		CCPoint position, anchorPoint;
		CCSize contentSize;
		float scaleX = 1, scaleY = 1;
		int touchPriority;
		bool touchEnabled;
		internal int orderOfArrival;

		public CCNode()
		{
			Tag = kCCNodeTagInvalid;
			Visible = true;
		}

		public static CCPoint ccp(float x, float y) { return new CCPoint(x, y); }

		public virtual bool Init() { return true; }

		#region Tree

		public List<CCNode> Children { get { return children; } }
		public int ChildrenCount { get { return children.Count; } }
		public CCNode Parent { get; internal set; }
		public int Tag { get; set; }
		public object UserData { get; set; }
		public int ZOrder { get; private set; }
		public bool IsRunning { get; private set; }

		public void AddChild(CCNode child) { AddChild(child, child.ZOrder, child.Tag); }
		public void AddChild(CCNode child, int zOrder) { AddChild(child, zOrder, child.Tag); }

		public virtual void AddChild(CCNode child, int zOrder, int tag)
		{
			lock (Microsoft.Xna.Framework.Game.FrameLock) AddChildLocked(child, zOrder, tag);
		}

		void AddChildLocked(CCNode child, int zOrder, int tag)
		{
			if (child.Parent != null) throw new InvalidOperationException("child already added. It can't be added again");
			child.ZOrder = zOrder;
			child.Tag = tag;
			child.orderOfArrival = ++arrivalCounter;
			int i = children.Count;
			while (i > 0 && children[i - 1].ZOrder > zOrder) i--;
			children.Insert(i, child);
			child.Parent = this;
			if (IsRunning)
			{
				child.OnEnter();
				child.OnEnterTransitionDidFinish();
			}
		}

		public CCNode GetChildByTag(int tag)
		{
			foreach (var c in children) if (c.Tag == tag) return c;
			return null;
		}

		public void RemoveChild(CCNode child) { RemoveChild(child, true); }

		public virtual void RemoveChild(CCNode child, bool cleanup)
		{
			lock (Microsoft.Xna.Framework.Game.FrameLock)
			{
				if (child == null || !children.Contains(child)) return;
				DetachChild(child, cleanup);
			}
		}

		public void RemoveChildByTag(int tag) { RemoveChildByTag(tag, true); }

		public void RemoveChildByTag(int tag, bool cleanup)
		{
			var child = GetChildByTag(tag);
			if (child != null) RemoveChild(child, cleanup);
		}

		public virtual void RemoveAllChildrenWithCleanup(bool cleanup)
		{
			lock (Microsoft.Xna.Framework.Game.FrameLock)
				foreach (var c in children.ToArray()) DetachChild(c, cleanup);
		}

		public void RemoveFromParentAndCleanup(bool cleanup)
		{
			if (Parent != null) Parent.RemoveChild(this, cleanup);
		}

		void DetachChild(CCNode child, bool cleanup)
		{
			if (IsRunning)
			{
				child.OnExitTransitionDidStart();
				child.OnExit();
			}
			if (cleanup) child.Cleanup();
			children.Remove(child);
			child.Parent = null;
		}

		/// <summary>Stops the node's actions and schedules, and those of its children.</summary>
		public virtual void Cleanup()
		{
			StopAllActions();
			UnscheduleAllSelectors();
			foreach (var c in children.ToArray()) c.Cleanup();
		}

		#endregion

		#region Geometry

		public virtual CCPoint Position { get { return position; } set { position = value; } }
		public float PositionX { get { return Position.X; } set { Position = new CCPoint(value, Position.Y); } }
		public float PositionY { get { return Position.Y; } set { Position = new CCPoint(Position.X, value); } }
		public virtual CCPoint AnchorPoint { get { return anchorPoint; } set { anchorPoint = value; } }
		public CCPoint AnchorPointInPoints { get { return new CCPoint(AnchorPoint.X * ContentSize.Width, AnchorPoint.Y * ContentSize.Height); } }
		public virtual CCSize ContentSize { get { return contentSize; } set { contentSize = value; } }
		/// <summary>
		/// The size is multiplied by the node's own scale here, whereas Cocos2D multiplies it by
		/// the display's content scale factor.
		/// </summary>
		public CCSize ContentSizeInPixels { get { return new CCSize(ContentSize.Width * ScaleX, ContentSize.Height * ScaleY); } }
		public virtual float Scale { get { return scaleX; } set { scaleX = scaleY = value; } }
		public virtual float ScaleX { get { return scaleX; } set { scaleX = value; } }
		public virtual float ScaleY { get { return scaleY; } set { scaleY = value; } }
		public virtual float Rotation { get; set; }
		public virtual bool Visible { get; set; }
		public virtual bool IgnoreAnchorPointForPosition { get; set; }

		public CCRect BoundingBox { get { return NodeToParentTransform().Apply(new CCRect(0, 0, ContentSize.Width, ContentSize.Height)); } }

		/// <summary>
		/// The transform has no skew terms, unlike cocos2d-xna's, which also folds in SkewX and
		/// SkewY.
		/// </summary>
		internal CCAffineTransform NodeToParentTransform()
		{
			double r = Rotation * Math.PI / 180;
			float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			float a = cos * scaleX, b = -sin * scaleX, c = sin * scaleY, d = cos * scaleY;
			CCPoint ap = AnchorPointInPoints;
			CCPoint pos = Position;
			float tx = pos.X - (a * ap.X + c * ap.Y), ty = pos.Y - (b * ap.X + d * ap.Y);
			if (IgnoreAnchorPointForPosition) { tx += ap.X; ty += ap.Y; }
			return new CCAffineTransform(a, b, c, d, tx, ty);
		}

		internal CCAffineTransform NodeToWorldTransform()
		{
			var t = NodeToParentTransform();
			for (var p = Parent; p != null; p = p.Parent) t = t.Concat(p.NodeToParentTransform());
			return t;
		}

		public CCPoint ConvertToNodeSpace(CCPoint worldPoint) { return NodeToWorldTransform().Invert().Apply(worldPoint); }
		public CCPoint ConvertToWorldSpace(CCPoint nodePoint) { return NodeToWorldTransform().Apply(nodePoint); }
		public CCPoint ConvertTouchToNodeSpace(CCTouch touch) { return ConvertToNodeSpace(touch.Location); }

		#endregion

		#region Lifecycle

		public virtual void OnEnter()
		{
			foreach (var c in children.ToArray()) c.OnEnter();
			IsRunning = true;
			CCDirector.SharedDirector.Scheduler.ResumeTarget(this);
			CCDirector.SharedDirector.ActionManager.ResumeTarget(this);
			if (TouchEnabled) RegisterWithTouchDispatcher();
		}

		public virtual void OnEnterTransitionDidFinish()
		{
			foreach (var c in children.ToArray()) c.OnEnterTransitionDidFinish();
		}

		public virtual void OnExitTransitionDidStart()
		{
			foreach (var c in children.ToArray()) c.OnExitTransitionDidStart();
		}

		public virtual void OnExit()
		{
			if (TouchEnabled) CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
			CCDirector.SharedDirector.Scheduler.PauseTarget(this);
			CCDirector.SharedDirector.ActionManager.PauseTarget(this);
			IsRunning = false;
			foreach (var c in children.ToArray()) c.OnExit();
		}

		#endregion

		#region Scheduling and actions

		public void ScheduleUpdate() { CCDirector.SharedDirector.Scheduler.ScheduleUpdate(this, !IsRunning); }
		public virtual void Update(float dt) { }

		public void Schedule(Action<float> selector) { Schedule(selector, 0); }
		public void Schedule(Action<float> selector, float interval) { Schedule(selector, interval, uint.MaxValue, 0); }

		public void Schedule(Action<float> selector, float interval, uint repeat, float delay)
		{
			CCDirector.SharedDirector.Scheduler.Schedule(this, selector, interval, repeat, delay, !IsRunning);
		}

		public void ScheduleOnce(Action<float> selector, float delay) { Schedule(selector, 0, 0, delay); }
		public void Unschedule(Action<float> selector) { CCDirector.SharedDirector.Scheduler.Unschedule(this, selector); }
		public void UnscheduleAllSelectors() { CCDirector.SharedDirector.Scheduler.UnscheduleAll(this); }

		public CCAction RunAction(CCAction action)
		{
			CCDirector.SharedDirector.ActionManager.AddAction(action, this, !IsRunning);
			return action;
		}

		public void StopAction(CCAction action) { CCDirector.SharedDirector.ActionManager.RemoveAction(action, this); }
		public void StopAllActions() { CCDirector.SharedDirector.ActionManager.RemoveAllActionsFromTarget(this); }
		public int NumberOfRunningActions() { return CCDirector.SharedDirector.ActionManager.NumberOfRunningActionsInTarget(this); }

		#endregion

		#region Drawing

		/// <summary>Children below zero, the node itself, then the other children, in z-order.</summary>
		public virtual void Visit()
		{
			if (!Visible) return;
			var list = children.ToArray();
			int i = 0;
			for (; i < list.Length && list[i].ZOrder < 0; i++) list[i].Visit();
			// No transform is pushed before Draw, unlike Cocos2D's Visit; drawing code here places
			// itself through NodeToWorldTransform of this node instead.
			CCDrawManager.CurrentNode = this;
			Draw();
			for (; i < list.Length; i++) list[i].Visit();
		}

		public virtual void Draw() { }

		/// <summary>This node's box on the screen (world space).</summary>
		internal CCRect WorldBox() { return NodeToWorldTransform().Apply(new CCRect(0, 0, ContentSize.Width, ContentSize.Height)); }

		#endregion

		#region Touch

		public virtual bool TouchEnabled
		{
			get { return touchEnabled; }
			set
			{
				if (touchEnabled == value) return;
				touchEnabled = value;
				if (!IsRunning) return;
				if (value) RegisterWithTouchDispatcher();
				else CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
			}
		}

		public virtual int TouchPriority
		{
			get { return touchPriority; }
			set
			{
				if (touchPriority == value) return;
				touchPriority = value;
				if (IsRunning && TouchEnabled)
				{
					CCDirector.SharedDirector.TouchDispatcher.RemoveDelegate(this);
					RegisterWithTouchDispatcher();
				}
			}
		}

		public virtual void RegisterWithTouchDispatcher()
		{
			CCDirector.SharedDirector.TouchDispatcher.AddTargetedDelegate(this, TouchPriority, true);
		}

		public virtual bool TouchBegan(CCTouch touch) { return false; }
		public virtual void TouchMoved(CCTouch touch) { }
		public virtual void TouchEnded(CCTouch touch) { }
		public virtual void TouchCancelled(CCTouch touch) { }

		#endregion
	}
}
