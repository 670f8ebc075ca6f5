// Stand-in for XNA's Guide on-screen keyboard: BeginShowKeyboardInput opens a prompt that the host answers (Guide.AnswerKeyboardInput); the callback then runs off the game thread, as in XNA.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
	public static class Guide
	{
		class KeyboardResult : IAsyncResult
		{
			public string Title, Text;
			public AsyncCallback Callback;
			public object AsyncState { get; set; }
			public WaitHandle AsyncWaitHandle { get { return null; } }
			public bool CompletedSynchronously { get { return false; } }
			public bool IsCompleted { get; set; }
		}

		static KeyboardResult open;

		public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state)
		{
			if (open != null) throw new InvalidOperationException("A keyboard input is already open.");
			open = new KeyboardResult { Title = title, Text = defaultText, Callback = callback, AsyncState = state };
			return open;
		}

		/// <summary>The text typed, or null when the prompt was cancelled.</summary>
		public static string EndShowKeyboardInput(IAsyncResult result) { return ((KeyboardResult)result).Text; }

		/// <summary>Host: true while a keyboard prompt is open.</summary>
		public static bool IsKeyboardInputOpen { get { return open != null; } }

		/// <summary>Host: the open prompt's title (null when none).</summary>
		public static string KeyboardInputTitle { get { return open == null ? null : open.Title; } }

		/// <summary>Host: answers the open prompt with text (null = cancelled); the game's callback runs off the game thread, as XNA's does.</summary>
		public static void AnswerKeyboardInput(string text)
		{
			var r = open;
			if (r == null) throw new InvalidOperationException("No keyboard input is open.");
			open = null;
			r.Text = text;
			r.IsCompleted = true;
			if (r.Callback == null) return;
			System.Threading.ThreadPool.QueueUserWorkItem(_ => r.Callback(r));
		}
	}
}
