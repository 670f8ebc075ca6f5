// Stand-in for Cocos2D's CCDirector: the scene stack (run, push, replace, pop with a transition, pop to a level), switched on the game thread at the next frame, plus the scheduler, action manager and touch dispatcher it drives.
using System.Collections.Generic;

namespace Cocos2D
{
	public class CCDirector
	{
		static CCDirector shared;

		readonly List<CCScene> stack = new List<CCScene>();
		readonly object sync = new object();
		CCScene running, previous, next;
		bool sendCleanup;

		CCDirector()
		{
			Scheduler = new CCScheduler();
			ActionManager = new CCActionManager();
			TouchDispatcher = new CCTouchDispatcher();
			WinSize = new CCSize(800, 480);
		}

		public static CCDirector SharedDirector { get { return shared ?? (shared = new CCDirector()); } }

		public CCScheduler Scheduler { get; private set; }
		public CCActionManager ActionManager { get; private set; }
		public CCTouchDispatcher TouchDispatcher { get; private set; }
		public CCSize WinSize { get; internal set; }
		public bool GamePadEnabled { get; set; }
		public bool DisplayStats { get; set; }
		public double AnimationInterval { get; set; }
		bool paused;

		public CCScene RunningScene { get { return running; } }
		public bool CanPopScene { get { lock (sync) return stack.Count > 1; } }
		int SceneCount { get { lock (sync) return stack.Count; } }

		internal CCScene RunningSceneForTransition { get { return previous; } }

		public void SetOpenGlView() { }
		public void Pause() { paused = true; }
		public void Resume() { paused = false; }

		public CCPoint ConvertToGl(CCPoint uiPoint) { return new CCPoint(uiPoint.X, WinSize.Height - uiPoint.Y); }

		public void RunWithScene(CCScene scene) { PushScene(scene); }

		public void PushScene(CCScene scene)
		{
			lock (sync)
			{
				sendCleanup = false;
				stack.Add(scene);
				next = scene;
			}
		}

		public void ReplaceScene(CCScene scene)
		{
			lock (sync)
			{
				if (stack.Count == 0) { PushScene(scene); return; }
				sendCleanup = true;
				stack[stack.Count - 1] = scene;
				next = scene;
			}
		}

		/// <summary>Pops the top scene and shows the one below through the given transition (reset to t and that scene).</summary>
		public void PopScene(float t, CCTransitionScene s) { PopToSceneStackLevel(SceneCount - 1, t, s); }

		/// <summary>Pops down to the given stack level and shows that scene through the given transition.</summary>
		public void PopToSceneStackLevel(int level, float t, CCTransitionScene s)
		{
			lock (sync)
			{
				if (level < 1 || level >= stack.Count) return;
				while (stack.Count > level)
				{
					var top = stack[stack.Count - 1];
					stack.RemoveAt(stack.Count - 1);
					if (top != running && top != next) top.Cleanup();
				}
				s.Reset(t, stack[stack.Count - 1]);
				stack[stack.Count - 1] = s;
				sendCleanup = true;
				next = s;
			}
		}

		/// <summary>Called by a transition when it ends: its incoming scene takes its place.</summary>
		internal void FinishTransition(CCTransitionScene transition, CCScene inScene)
		{
			lock (sync)
			{
				int i = stack.LastIndexOf(transition);
				if (i < 0) return;
				stack[i] = inScene;
				if (i == stack.Count - 1) next = inScene;
			}
		}

		/// <summary>Game loop: switch scenes if asked, then the scheduler and actions (unless paused).</summary>
		internal void Update(float dt)
		{
			SetNextScene();
			if (paused) return;
			Scheduler.Update(dt);
			ActionManager.Update(dt);
		}

		/// <summary>Game loop: switch scenes if asked, then record the frame.</summary>
		internal void DrawScene()
		{
			SetNextScene();
			CCDrawManager.BeginFrame();
			if (running != null) running.Visit();
			CCDrawManager.EndFrame();
		}

		void SetNextScene()
		{
			CCScene scene;
			bool cleanup;
			lock (sync)
			{
				scene = next;
				next = null;
				cleanup = sendCleanup;
			}
			if (scene == null || scene == running) return;

			var runningTransition = running as CCTransitionScene;
			bool finishing = runningTransition != null && runningTransition.InSceneForDirector == scene;
			var transition = scene as CCTransitionScene;
			if (transition != null) transition.CleanupOutScene = cleanup;

			if (transition == null && running != null)
			{
				running.OnExitTransitionDidStart();
				running.OnExit();
				if (runningTransition != null && !finishing)
				{
					var left = runningTransition.InSceneForDirector;
					left.OnExitTransitionDidStart();
					left.OnExit();
					if (cleanup) left.Cleanup();
				}
				if (cleanup || runningTransition != null) running.Cleanup();
			}

			previous = running;
			running = scene;
			if (!finishing)
			{
				running.OnEnter();
				running.OnEnterTransitionDidFinish();
			}
		}
	}
}
