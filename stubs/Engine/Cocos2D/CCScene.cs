// Stand-in for Cocos2D's CCScene and its transitions (CCTransitionScene, CCTransitionFade): a transition shows the outgoing then the incoming scene for its duration, then makes the incoming scene the running one.
namespace Cocos2D
{
	public class CCScene : CCNode
	{
		public CCScene()
		{
			AnchorPoint = new CCPoint(0.5f, 0.5f);
			IgnoreAnchorPointForPosition = true;
			ContentSize = CCDirector.SharedDirector.WinSize;
		}

		public virtual bool IsTransition { get { return false; } }
	}

	public class CCTransitionScene : CCScene
	{
		protected CCScene InScene, OutScene;
		protected float Duration;
		float elapsed;

		/// <summary>Whether the outgoing scene is cleaned up when the transition ends (false when it was pushed).</summary>
		internal bool CleanupOutScene;

		public CCTransitionScene(float t, CCScene scene) { Reset(t, scene); }

		public override bool IsTransition { get { return true; } }

		internal CCScene InSceneForDirector { get { return InScene; } }

		public void Reset(float t, CCScene scene)
		{
			Duration = t;
			InScene = scene;
			OutScene = null;
			elapsed = 0;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			OutScene = CCDirector.SharedDirector.RunningSceneForTransition;
			if (OutScene == this) OutScene = null;
			CCDirector.SharedDirector.TouchDispatcher.IsDispatchEvents = false;
			if (OutScene != null) OutScene.OnExitTransitionDidStart();
			InScene.OnEnter();
			elapsed = 0;
			Schedule(Step);
		}

		void Step(float dt)
		{
			elapsed += dt;
			if (elapsed < Duration) return;
			Unschedule(Step);
			CCDirector.SharedDirector.FinishTransition(this, InScene);
		}

		public override void OnExit()
		{
			base.OnExit();
			CCDirector.SharedDirector.TouchDispatcher.IsDispatchEvents = true;
			if (OutScene != null)
			{
				OutScene.OnExit();
				if (CleanupOutScene) OutScene.Cleanup();
			}
			InScene.OnEnterTransitionDidFinish();
			OutScene = null;
		}

		/// <summary>The outgoing scene during the first half, the incoming one after.</summary>
		public override void Visit()
		{
			var shown = OutScene != null && elapsed < Duration / 2 ? OutScene : InScene;
			if (shown != null) shown.Visit();
		}
	}

	public class CCTransitionFade : CCTransitionScene
	{
		public CCTransitionFade(float duration, CCScene scene) : base(duration, scene) { }
	}
}
