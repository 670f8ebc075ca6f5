// Stand-in for XNA's TouchPanel: touches fed by the host (TouchPanel.AddTouch, screen pixels, top-left origin), one state per touch id each frame, and the HorizontalDrag and Flick gestures derived from them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input.Touch
{
	public enum TouchLocationState { Invalid, Moved, Pressed, Released }

	[Flags]
	public enum GestureType { None = 0, HorizontalDrag = 8, Flick = 128 }

	public struct TouchLocation
	{
		public TouchLocation(int id, TouchLocationState state, Vector2 position) { Id = id; State = state; Position = position; }
		public int Id { get; private set; }
		public TouchLocationState State { get; private set; }
		public Vector2 Position { get; private set; }
	}

	public struct GestureSample
	{
		public GestureSample(GestureType gestureType, Vector2 position, Vector2 delta) { GestureType = gestureType; Position = position; Delta = delta; }
		public GestureType GestureType { get; private set; }
		public Vector2 Position { get; private set; }
		public Vector2 Delta { get; private set; }
	}

	/// <summary>
	/// XNA's TouchCollection also implements IList&lt;TouchLocation&gt;, but this stub offers only
	/// Count, the indexer and enumeration.
	/// </summary>
	public struct TouchCollection : IEnumerable<TouchLocation>
	{
		readonly TouchLocation[] items;
		public TouchCollection(TouchLocation[] touches) { items = touches; }
		public int Count { get { return items == null ? 0 : items.Length; } }
		public TouchLocation this[int index] { get { return items[index]; } }
		public IEnumerator<TouchLocation> GetEnumerator() { return ((IEnumerable<TouchLocation>)(items ?? new TouchLocation[0])).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public static class TouchPanel
	{
		/// <summary>
		/// Flick velocity here treats each frame as a thirtieth of a second whatever
		/// TargetElapsedTime is, whereas XNA times the touch itself. For example, a release 60
		/// pixels from the press two frames later gives 60 / (2/30) = 900 pixels per second.
		/// </summary>
		const float FrameSeconds = 1f / 30f;
		static readonly List<TouchLocation> fed = new List<TouchLocation>();
		static readonly Queue<GestureSample> gestures = new Queue<GestureSample>();
		static readonly Dictionary<int, Vector2> lastPos = new Dictionary<int, Vector2>();
		static readonly Dictionary<int, KeyValuePair<Vector2, int>> pressed = new Dictionary<int, KeyValuePair<Vector2, int>>();
		static TouchCollection current = new TouchCollection(new TouchLocation[0]);
		static int frame;

		public static GestureType EnabledGestures { get; set; }
		public static bool IsGestureAvailable { get { return gestures.Count > 0; } }

		/// <summary>Host: queue a touch event (XNA coordinates: pixels, origin top left). Each frame takes at most one event per touch id, in the order fed, so Pressed, Moved..., Released of one finger arrive on consecutive frames.</summary>
		public static void AddTouch(int id, TouchLocationState state, Vector2 position)
		{
			lock (fed) fed.Add(new TouchLocation(id, state, position));
		}

		/// <summary>Host: true while fed touch events are still waiting for a frame.</summary>
		public static bool HasPendingTouches { get { lock (fed) return fed.Count > 0; } }

		public static TouchCollection GetState() { return current; }

		public static GestureSample ReadGesture() { return gestures.Dequeue(); }

		internal static void BeginFrame()
		{
			frame++;
			var now = new List<TouchLocation>();
			lock (fed)
			{
				for (int i = 0; i < fed.Count; i++)
				{
					if (now.Exists(t => t.Id == fed[i].Id)) continue;
					now.Add(fed[i]);
					fed.RemoveAt(i--);
				}
			}
			foreach (var t in now) Track(t);
			current = new TouchCollection(now.ToArray());
		}

		static void Track(TouchLocation t)
		{
			Vector2 prev;
			bool hasPrev = lastPos.TryGetValue(t.Id, out prev);
			if (t.State == TouchLocationState.Pressed)
				pressed[t.Id] = new KeyValuePair<Vector2, int>(t.Position, frame);
			else if (t.State == TouchLocationState.Moved && hasPrev)
			{
				Vector2 d = t.Position - prev;
				if ((EnabledGestures & GestureType.HorizontalDrag) != 0 && Math.Abs(d.X) > Math.Abs(d.Y))
					gestures.Enqueue(new GestureSample(GestureType.HorizontalDrag, t.Position, d));
			}
			else if (t.State == TouchLocationState.Released)
			{
				KeyValuePair<Vector2, int> start;
				if ((EnabledGestures & GestureType.Flick) != 0 && pressed.TryGetValue(t.Id, out start))
				{
					Vector2 d = t.Position - start.Key;
					float seconds = Math.Max(1, frame - start.Value) * FrameSeconds;
					if (d.Length() >= 20f) gestures.Enqueue(new GestureSample(GestureType.Flick, Vector2.Zero, d / seconds));
				}
				pressed.Remove(t.Id);
				lastPos.Remove(t.Id);
				return;
			}
			lastPos[t.Id] = t.Position;
		}
	}
}
