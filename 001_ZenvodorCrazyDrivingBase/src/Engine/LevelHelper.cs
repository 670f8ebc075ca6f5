/*
 * Supplies the fixed stage catalogue, each stage's time and score targets, and the terrain built
 * for a stage. GetStages creates six Stage objects with their physics offsets and attaches to each
 * the objective from GetStageObjectives, so both must agree on the stage codes. GetStageByCode and
 * GetLimitTimeByStage build on those two. GetTerrainByStage picks texture files by stage code and
 * quality setting, then reads the embedded track resource named after the stage's track code. It
 * parses the first three lines of that resource into key, bridge and special points and hands them
 * to the Terrain.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cocos2D;
using System.IO;
using Zenvodor.CrazyDrivingBase.Scenes.Game.Items;
using System.Reflection;
using FarseerPhysics.Dynamics;
using System.Linq;
using Zenvodor.CrazyDrivingBase.Domain;
using Zenvodor.CrazyDrivingBase.Scenes.Game;
using Zenvodor.CrazyDrivingBase.Common;

namespace Zenvodor.CrazyDrivingBase.Engine
{
    public class LevelHelper
    {
        /// <summary>
        /// Stage codes double as folder names under game/backgrounds/ in GetTerrainByStage and as
        /// the keys of the switch in GetStageObjectives, so a new code needs both assets and a case
        /// there.
        /// </summary>
        public class StagesCodes
        {
            public const string DAY_FOREST = "day-forest";
            public const string DAY_JUNGLE = "day-jungle";
            public const string NIGHT_FOREST = "night-forest";
            public const string DAY_SNOW = "day-snow";
            public const string NIGHT_CASTLE = "night-castle";
            public const string SUNSET_CITY = "sunset-city";
        }

        /// <summary>
        /// A track code selects the embedded resource Track-&lt;code&gt;.txt through
        /// Stage.TrackCode.
        /// </summary>
        public class TracksCodes
        {
            public const string TUNING_TEST_TRACK = "tuning";
            public const string DAY_FOREST = "day-forest";
            public const string DAY_JUNGLE = "day-jungle";
            public const string NIGHT_FOREST = "night-forest";
            public const string DAY_SNOW = "day-snow";
            public const string NIGHT_CASTLE = "night-castle";
            public const string SUNSET_CITY = "sunset-city";
        }

        /// <summary>
        /// These codes appear as the third comma field of special points on a track file's third
        /// line; GetTerrainByStage stores that field as read, without checking it against this
        /// list.
        /// </summary>
        public class SpecialItemTypes
        {
            public const string POINTS_SMALL = "p1";
            public const string POINTS_MEDIUM = "p2";
            public const string POINTS_BIG = "p3";
            public const string SPEED = "s";
        }

        public class SpecialItemValues
        {
            public const int POINTS_SMALL = 150;
            public const int POINTS_MEDIUM = 350;
            public const int POINTS_BIG = 750;
        }

        /// <summary>
        /// GetStages gives per-stage gravity and friction as offsets from these defaults, e.g.
        /// NIGHT_CASTLE uses -7 - 1 = -8 and 9 + 3 = 12.
        /// </summary>
        public const float DEFAULT_GRAVITY = -7;
        public const float DEFAULT_FRICTION= 9;

        /// <summary>
        /// Builds the race time limit by reading TimeLimitSecs as seconds, e.g. DAY_FOREST gives
        /// 130 + 45 = 175 s, i.e. 2 min 55 s.
        /// </summary>
        public static TimeSpan GetLimitTimeByStage(Stage selectedStage)
        {
            var objective = GetStageObjectives(selectedStage.Code);
            if (objective != null)
                return new TimeSpan(0, 0, objective.TimeLimitSecs);
            else
                return new TimeSpan(0, 3, 0);
        }

        /// <summary>
        /// Builds new Stage objects on every call, so changes a caller makes to the returned stages
        /// do not carry over to later calls.
        /// </summary>
        public static List<Stage> GetStages()
        {
            List<Stage> stages = new List<Stage>();

            stages.Add(new Stage(StagesCodes.DAY_FOREST, StagesCodes.DAY_FOREST, 1130, LevelHelper.DEFAULT_GRAVITY, LevelHelper.DEFAULT_FRICTION));
            stages.Add(new Stage(StagesCodes.DAY_JUNGLE, StagesCodes.DAY_JUNGLE, 1450, LevelHelper.DEFAULT_GRAVITY, LevelHelper.DEFAULT_FRICTION));

			// The arguments built from DEFAULT_GRAVITY and DEFAULT_FRICTION shift the defaults per
			// stage; night forest gets -6 and 11, snow keeps -7 but drops friction to 6.
			stages.Add(new Stage(StagesCodes.NIGHT_FOREST, StagesCodes.NIGHT_FOREST, 1940, LevelHelper.DEFAULT_GRAVITY + 1, LevelHelper.DEFAULT_FRICTION+2));
			stages.Add(new Stage(StagesCodes.DAY_SNOW, StagesCodes.DAY_SNOW, 1435, LevelHelper.DEFAULT_GRAVITY, LevelHelper.DEFAULT_FRICTION-3));
			stages.Add(new Stage(StagesCodes.NIGHT_CASTLE, StagesCodes.NIGHT_CASTLE, 1390, LevelHelper.DEFAULT_GRAVITY - 1, LevelHelper.DEFAULT_FRICTION+3));
            stages.Add(new Stage(StagesCodes.SUNSET_CITY, StagesCodes.SUNSET_CITY, 1335, LevelHelper.DEFAULT_GRAVITY-2, LevelHelper.DEFAULT_FRICTION));
            
            // Objectives are attached once the list is built; SinglePlayerHelper reads
            // Stage.Objective directly when generating challenges.
            foreach (var stage in stages)
            {
                stage.Objective = GetStageObjectives(stage.Code);
            }

            return stages;
        }

        /// <summary>
        /// Returns a fresh object on every call, and every known code sets the time limit 45 s
        /// above the success time. A code outside the switch returns the object with its fields as
        /// StageObjective's constructor leaves them, never null.
        /// </summary>
        public static StageObjective GetStageObjectives(string stageCode)
        {
            var obj = new StageObjective();

            switch (stageCode)
            {
                case StagesCodes.DAY_FOREST:
                    obj.SuccessTimeElapsedSecs = 130;
                    obj.SuccessScore = 25000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
                case StagesCodes.DAY_JUNGLE:
                    obj.SuccessTimeElapsedSecs = 160;
                    obj.SuccessScore = 25000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
                case StagesCodes.NIGHT_FOREST:
                    obj.SuccessTimeElapsedSecs = 190;
                    obj.SuccessScore = 40000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
                case StagesCodes.DAY_SNOW:
                    obj.SuccessTimeElapsedSecs = 160;
                    obj.SuccessScore = 25000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
                case StagesCodes.NIGHT_CASTLE:
                    obj.SuccessTimeElapsedSecs = 130;
                    obj.SuccessScore = 25000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
                case StagesCodes.SUNSET_CITY:
                    obj.SuccessTimeElapsedSecs = 130;
                    obj.SuccessScore = 25000;
                    obj.TimeLimitSecs = obj.SuccessTimeElapsedSecs + 45;
                    break;
        }

            return obj;
        }

        /// <summary>
        /// Rebuilds the whole stage list on each call and returns the first stage whose Code
        /// matches exactly (case-sensitive), or null when none does.
        /// </summary>
        public static Stage GetStageByCode(string stageCode)
        {
            var stages = GetStages();

            return stages.Where(X => X.Code == stageCode).FirstOrDefault();
        }

        public static Terrain GetTerrainByStage(GameLayer parent, World world, Stage stage)
        {
            // Draw terrain.
            string textureFile = "game/backgrounds/" + stage.Code + "/texture";
		    // Low-quality mode swaps only the texture file; the ground file stays the same.
		    if (!CDContext.Settings.IsHighQuality)
			    textureFile = "game/backgrounds/" + stage.Code + "/texture-low" ;
            string groundFile = "game/backgrounds/" + stage.Code + "/ground";

            var terrain = new Terrain(parent, textureFile, groundFile, world, stage.Friction);

            // The resource name is the assembly's namespace path plus Track-<TrackCode>.txt. If no
            // such resource is embedded, GetManifestResourceStream returns null and the
            // StreamReader constructor throws.
            string levelFile = "Track-" + stage.TrackCode + ".txt";
            List<CCPoint> keyPoints = new List<CCPoint>();
            List<Terrain.BridgePoints> bridgePoints = new List<Terrain.BridgePoints>();
            List<Terrain.SpecialPoints> specialPoints = new List<Terrain.SpecialPoints>();

            using (Stream levelTxtStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Zenvodor.CrazyDrivingBase.Res.Tracks." + levelFile))
            {
                using (StreamReader levelStreamReader = new StreamReader(levelTxtStream))
                {
                    string fileString = levelStreamReader.ReadToEnd();

                    // Only the exact Environment.NewLine sequence splits lines, so the resource's
                    // line breaks have to match the platform's for the three lines to be found
                    // separately.
                    string[] lines = fileString.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

                    for (int l = 0; l < lines.Length; l++)
                    {
                        if (lines[l].Length > 0)
                        {
                            // Entries are separated by ';', and empty entries such as one after a
                            // trailing ';' are dropped.
                            string[] points = lines[l].Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < points.Length; i++)
                            {
                                if (l == 0)
                                {
                                    // Key point entries are 'x,y'; everything after the first
                                    // comma is parsed as y, and an entry with no comma is skipped.
                                    // A malformed number makes float.Parse throw.
                                    int indexAux = points[i].IndexOf(",");

                                    if (indexAux >= 0)
                                    {
                                        // Track files use a dot for decimals, whatever the
                                        // device's culture.
                                        keyPoints.Add(new CCPoint(float.Parse(points[i].Substring(0, indexAux), CultureInfo.InvariantCulture), float.Parse(points[i].Substring(indexAux + 1), CultureInfo.InvariantCulture)));
                                    }
                                }
                                else if (l == 1) //Bridges
                                {
                                    string[] values = points[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    // A bridge needs at least four values x1,y1,x2,y2, e.g.
                                    // '10,5,40,5' gives P1 (10,5) and P2 (40,5). Extra values are
                                    // ignored, and shorter entries are dropped.
                                    if (values.Length > 3)
                                    {
                                        bridgePoints.Add(new Terrain.BridgePoints()
                                            {
                                                P1 = new CCPoint(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture)),
                                                P2 = new CCPoint(float.Parse(values[2], CultureInfo.InvariantCulture), float.Parse(values[3], CultureInfo.InvariantCulture))
                                            });
                                    }
                                }
                                else if (l == 2)//Special points
                                {
                                    string[] values = points[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    // A special point needs 'x,y,type'. The type is kept as raw
                                    // text, and extra values are ignored.
                                    if (values.Length > 2)
                                    {  
                                        specialPoints.Add(new Terrain.SpecialPoints()
                                        {
                                            Point = new CCPoint(float.Parse(values[0], CultureInfo.InvariantCulture), float.Parse(values[1], CultureInfo.InvariantCulture)),
                                            SpecialType = values[2]
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // All points are handed over in file order, once the whole file has been parsed.
            terrain.SetKeyPoints(keyPoints, bridgePoints, specialPoints);

            return terrain;
        }

    }
}
