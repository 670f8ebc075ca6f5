/*
 * Generates the fixed list of single-player challenges from the stage catalogue, then marks which
 * ones the player has completed and which are unlocked. Each stage, in LevelHelper.GetStages
 * order, yields a speed challenge and then an acrobatic one. After each pass through all stages,
 * the difficulty tier advances, scaling the score and time targets and the growth of the two
 * distance values. Availability comes from CDContext.UserStats: the first two challenges are
 * always open, and each completed one opens the next two.
 */
using System;
using System.Collections.Generic;
using Zenvodor.CrazyDrivingBase.Domain;
using System.Linq;
using Zenvodor.CrazyDrivingBase.Common;
using Zenvodor.CrazyDrivingBase.Res.Strings;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    public class SinglePlayerHelper
    {
        /// <summary>
        /// With six stages at two challenges each, 72 challenges make six passes, so iter runs from
        /// 0 to 5.
        /// </summary>
        private const float TOTAL_SP_CHALLENGES = 72;

        public static List<SinglePlayerChallenge> GetSinglePlayerChallenges()
        {
            List<SinglePlayerChallenge> list = new List<SinglePlayerChallenge>();

            float tempDistPAcr = 250;
            float tempDistPEsp = 10;

            float initDistPAcr = tempDistPAcr;
            float initDistPEsp = tempDistPEsp;

            // Indexed by pass (iter), these are percentage changes applied to the stage's success
            // time and score. The score is reduced by its multiplier, so negative values raise it:
            // pass 0 gives 25000 - 50% = 12500, and pass 5 gives 25000 + 200% = 75000.
            int[] deltaTimeMults = new int[] { 30, 15, 0, -20, -30, -40, -50 };
            int[] deltaScoreMults = new int[] { 50, 20, -30, -80, -130, -200, -280 };

            // Growth factors, chosen by the current pass, applied after every challenge to the two
            // distance values.
            float[] multPMax = new float[] { 1.07f, 1.07f, 1.05f, 1.03f, 1.02f, 1.01f, 1.01f };
            float[] multTMax = new float[] { 1.1f, 1.1f, 1.1f, 1.04f, 1.02f, 1.01f, 1.01f };

            int iter = 0;
            int iStage = 0;
            var stages = LevelHelper.GetStages();

            for (int i = 0; i < TOTAL_SP_CHALLENGES; i++)
            {
                // Each stage gets two challenges: iStage advances on every even index after the
                // first, and once past the last stage it wraps to 0 and iter increments, e.g. i =
                // 12 starts pass 1 at stage 0.
                if (i > 0 && i % 2 == 0)
                    iStage++;

                if (iStage >= stages.Count)
                {
                    iStage = 0;
                    iter++;
                }

                string raceType = "s-sp";
                // Even indexes are speed races; odd ones are acrobatic.
                if (i % 2 != 0)
                    raceType = "s-ac";

                var stage = stages[iStage];
                var targetValues = stage.Objective;
                int timeLimitSecs = targetValues.TimeLimitSecs;
                int successScore = targetValues.SuccessScore - (int)((targetValues.SuccessScore / 100f * deltaScoreMults[iter]));
                // Example for DAY_FOREST on pass 0: 130 + 130/100*30 = 169 seconds before
                // rounding. The (int) casts truncate the percentage part.
                int successTimeElapseSec = targetValues.SuccessTimeElapsedSecs + (int)(targetValues.SuccessTimeElapsedSecs / 100f * deltaTimeMults[iter]);

                successScore = CDHelper.RoundValueUp(successScore, 50);
                successTimeElapseSec = CDHelper.RoundValueUp(successTimeElapseSec, 5);
                timeLimitSecs = CDHelper.RoundValueUp(timeLimitSecs, 5);

                // A speed race's limit equals its success time; acrobatic races keep the stage's
                // rounded limit.
                if (raceType == "s-sp")
                    timeLimitSecs = successTimeElapseSec;


                list.Add(new SinglePlayerChallenge(i, raceType, stage, (int)tempDistPAcr, (int)tempDistPEsp, 
                                successScore, successTimeElapseSec, timeLimitSecs));

                // The distances grow only after the current challenge is added, so challenge 0
                // uses the starting 250 and 10.
                tempDistPAcr *= multPMax[iter];
                tempDistPAcr = CDHelper.RoundValueUp(tempDistPAcr, 25f);
                tempDistPEsp *= multTMax[iter];
                tempDistPEsp = CDHelper.RoundValueUp(tempDistPEsp, 5f);
            }

            // Challenge numbers equal list indexes (i), which the unlock loop below relies on.
            for (int i = 0; i < 2; i++)
            {
                list[i].IsAvailable = true;
            }

            foreach (var challenge in list)
            {
                if (CDContext.UserStats.CompletedSPChallenges.Contains(challenge.Number))
                {
                    challenge.IsCompleted = true;

                    // Opens Number+1 and Number+2, stopping at the end of the list, so completing
                    // the last challenge opens nothing.
                    for (int next = challenge.Number + 1; next < Math.Min(challenge.Number + 3, list.Count); next++)
                    {
                        list[next].IsAvailable = true;
                    }
                }
            }

            return list;
        }

        public static BaseChallenge GetTuningTestChallenge()
        {
            return new TuningTestChallenge();
        }

        public static string GetChallengeTitle(SinglePlayerChallenge challenge)
        {
            if (challenge.RaceType == "s-sp")
                return CDRes.chall_type_speed_title;
            else
                return CDRes.chall_type_acrobatic_title;
        }

        public static string GetChallengeDescription(SinglePlayerChallenge challenge)
        {
            string result="";
            if (challenge.RaceType == "s-sp")
                result = CDHelper.FormatString(CDRes.single_chall_time, CDHelper.FormatTimespan(challenge.SuccessTimeElapsed, 0));
            else
                result = CDHelper.FormatString(CDRes.single_chall_score, CDHelper.FormatValue(challenge.SuccessScore), CDHelper.FormatTimespan(challenge.LimitTimeElapsed, 0));
                       
            // Makes sure the text has at least one line break by appending a line that holds a
            // single space.
            if(result.IndexOf('\n')<0)
                result = result+'\n'+" ";
            return result;

        }


    }
}
