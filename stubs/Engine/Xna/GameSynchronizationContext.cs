// Stand-in for the game thread's SynchronizationContext (MonoGame Android runs the game on the UI thread): work posted from other threads runs at the start of the next frame.
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Xna.Framework
{
	internal class GameSynchronizationContext : SynchronizationContext
	{
		readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();
		int threadId;

		internal static GameSynchronizationContext Current;

		internal void Install()
		{
			threadId = Thread.CurrentThread.ManagedThreadId;
			Current = this;
			SetSynchronizationContext(this);
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			lock (queue) queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread.ManagedThreadId == threadId) { d(state); return; }
			using (var done = new ManualResetEventSlim())
			{
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
		}

		public override SynchronizationContext CreateCopy() { return this; }

		internal void RunPending()
		{
			while (true)
			{
				KeyValuePair<SendOrPostCallback, object> item;
				lock (queue)
				{
					if (queue.Count == 0) return;
					item = queue.Dequeue();
				}
				item.Key(item.Value);
			}
		}
	}
}
