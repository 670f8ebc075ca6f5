using System.Collections.Generic;

namespace Zenvodor.CrazyDrivingBase.Online.Entity
{
    public class ListOpenChallengesResult : BaseResult
    {
        public List<OnlineChallenge> Challenges;

        /// <summary>
        /// Challenges starts empty rather than null.
        /// </summary>
        public ListOpenChallengesResult()
        {
            this.Challenges = new List<OnlineChallenge>();
        }
    }
}
