// Stand-in for Cocos2D's particle systems (CCParticleSystem, CCParticleSystemQuad): no particles are drawn; the system runs for its duration and, with AutoRemoveOnFinish, removes itself when its last particle would have died.
namespace Cocos2D
{
	public class CCParticleSystem : CCNode
	{
		float elapsed;

		public CCParticleSystem()
		{
			Duration = -1;
			ScheduleUpdate();
		}

		public CCColor4F StartColor { get; set; }
		public float Duration { get; set; }
		public float Life { get; set; }
		public float LifeVar { get; set; }
		public float EmissionRate { get; set; }
		public bool BlendAdditive { get; set; }
		public bool AutoRemoveOnFinish { get; set; }

		public override void Update(float dt)
		{
			elapsed += dt;
			if (AutoRemoveOnFinish && Duration >= 0 && elapsed >= Duration + Life + LifeVar)
				RemoveFromParentAndCleanup(true);
		}
	}

	public class CCParticleSystemQuad : CCParticleSystem
	{
		public CCParticleSystemQuad(string plistFile) { PlistFile = plistFile; }

		public string PlistFile { get; private set; }
	}
}
