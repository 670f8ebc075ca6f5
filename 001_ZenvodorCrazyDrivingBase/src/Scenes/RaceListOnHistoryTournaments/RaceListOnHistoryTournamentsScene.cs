/*
 * Wraps the tournament history layer as a scene and forwards back presses to it. The first child
 * is taken to be that layer. An empty scene, a failed cast or any other exception makes it report
 * false.
 */
using Cocos2D;


using Zenvodor.CrazyDrivingBase.Scenes.Common;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnHistoryTournaments
{
    public class RaceListOnHistoryTournamentsScene : BaseScene {
        public RaceListOnHistoryTournamentsScene() : base(new RaceListOnHistoryTournamentsLayer()) {
        }
        
        public override bool BackButtonPressed()
        {
            try {
                if (this.ChildrenCount > 0) {
                    RaceListOnHistoryTournamentsLayer layer = (RaceListOnHistoryTournamentsLayer)this.Children[0];
                    return layer.BackButtonPressed();
                }
            } catch {
            }
            
            return false;
        }
    }
}
