/*
 * Scene that hosts a RaceListOnOpenTournamentsLayer as its first child and forwards the platform
 * back button to it.
 */
using Cocos2D;

namespace Zenvodor.CrazyDrivingBase.Scenes.RaceListOnOpenTournaments
{
    public class RaceListOnOpenTournamentsScene: Common.BaseScene
    {
        public RaceListOnOpenTournamentsScene()
            : base(new RaceListOnOpenTournamentsLayer())
        {
            
        }

        public override bool BackButtonPressed()
        {            
             
            try
            {
                // Back is consumed only when the layer says so. Any exception, including a failed
                // cast of the first child, is swallowed and false is returned.
                if (ChildrenCount > 0)
                {
                    RaceListOnOpenTournamentsLayer layer = (RaceListOnOpenTournamentsLayer)Children[0];
                    return layer.BackButtonPressed();
                }

            }
            catch
            {
            }
            return false;
        }
    }

}
