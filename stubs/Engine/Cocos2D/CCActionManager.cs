// Stand-in for Cocos2D's CCActionManager: steps the running actions of each node every frame and removes them when done; a node's actions are paused while it is off stage.
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCActionManager
	{
		class Element
		{
			public CCNode Target;
			public readonly List<CCAction> Actions = new List<CCAction>();
			public bool Paused;
		}

		readonly List<Element> elements = new List<Element>();

		Element Find(CCNode target)
		{
			foreach (var e in elements) if (e.Target == target) return e;
			return null;
		}

		/// <summary>Starts the action on the target (restarting it if it already runs, here or on another node).</summary>
		public void AddAction(CCAction action, CCNode target, bool paused)
		{
			lock (elements)
			{
				AddActionLocked(action, target, paused);
			}
		}

		void AddActionLocked(CCAction action, CCNode target, bool paused)
		{
			if (action.Target != null) RemoveActionLocked(action, action.Target);
			var e = Find(target);
			if (e == null) elements.Add(e = new Element { Target = target, Paused = paused });
			e.Actions.Add(action);
			action.StartWithTarget(target);
		}

		public void RemoveAction(CCAction action, CCNode target)
		{
			lock (elements) RemoveActionLocked(action, target);
		}

		void RemoveActionLocked(CCAction action, CCNode target)
		{
			var e = Find(target);
			if (e == null || !e.Actions.Remove(action)) return;
			action.Stop();
			if (e.Actions.Count == 0) elements.Remove(e);
		}

		public void RemoveAllActionsFromTarget(CCNode target)
		{
			lock (elements)
			{
				var e = Find(target);
				if (e == null) return;
				elements.Remove(e);
				foreach (var a in e.Actions.ToArray()) a.Stop();
			}
		}

		public int NumberOfRunningActionsInTarget(CCNode target)
		{
			lock (elements)
			{
				var e = Find(target);
				return e == null ? 0 : e.Actions.Count;
			}
		}

		public void PauseTarget(CCNode target) { lock (elements) { var e = Find(target); if (e != null) e.Paused = true; } }
		public void ResumeTarget(CCNode target) { lock (elements) { var e = Find(target); if (e != null) e.Paused = false; } }

		/// <summary>Steps all actions; other threads that start or stop actions wait for it (callbacks may re-enter).</summary>
		public void Update(float dt)
		{
			lock (elements) UpdateLocked(dt);
		}

		void UpdateLocked(float dt)
		{
			foreach (var e in elements.ToArray())
			{
				if (e.Paused) continue;
				foreach (var a in e.Actions.ToArray())
				{
					if (!e.Actions.Contains(a)) continue;
					a.Step(dt);
					if (a.IsDone && e.Actions.Contains(a)) RemoveActionLocked(a, e.Target);
				}
			}
		}
	}
}
