/*
 * Wraps a RaceCreateOnChallengeLayer and forwards back presses to it. Returns false if there are
 * no children or the first child cannot be cast.
 */
using Cocos2D;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceCreateOnChallenge
{
	public class RaceCreateOnChallengeScene:BaseScene
	{
		public RaceCreateOnChallengeScene():base(new RaceCreateOnChallengeLayer())
		{
		}

		public override bool BackButtonPressed ()
		{
			try {
				if (ChildrenCount>0) {
					return ((RaceCreateOnChallengeLayer)Children[0]).BackButtonPressed ();
				}
			} catch {
			}

			return false;
		}
	}
}
