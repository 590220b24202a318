/*
 * Builds the levels progress store, starting with a single planet entry, and repairs stored
 * progress against the location table. ValidateLevelProgress walks each location from
 * LocationDataBase, backfills levels below the highest starred one and opens the next playable
 * level. New entries are written through the base class's AddLevelProgress.
 */
using System.Collections.Generic;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Logger;
using Melteria.Logger;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;
using CalveVel.Profile.Progress;

namespace CalveVel.Profile
{
    public class LevelsProgressComponent : LevelsProgressComponentBase
    {
        public override string SerializableName
        {
            get { return "levels"; }
        }
        public LevelsProgressComponent()
        {
            ComponentType = ComponentTypeEnum.Serializibale;
            InitializePlanetsDict();
            InitBase();
        }

        private void InitializePlanetsDict()
        {
            LocationItems = new List<ILevelProgress>();
            PlanetStarsCount = new Dictionary<int, int>();
            // Index 0 is the first planet; its star count starts at zero.
            var firstPlanet = 0;   //zero index
            PlanetStarsCount.Add(firstPlanet, 0);
        }

        public override void ValidateLevelProgress()
        {
            for (int j = 0; j < LocationDataBase.Instance.LocationsDatas.Count; j++)
            {
                var location = LocationDataBase.Instance.LocationsDatas[j];
                // Ends up as the highest level index in this location that has at least one star,
                // or stays -1 when no level here has stars.
                int lastSetupLevel = -1;
                // The loop walks downward, so every level it meets after the first starred one
                // lies below that level. For example, a location spanning 11..20 with stars only
                // on 15 gets 11..14 backfilled.
                for (int i = location.LevelIndexEnd; i >= location.LevelIndexStart; i--)
                {
                    var level = GetLevelProgress(i);
                    if (lastSetupLevel < 0 && level != null && level.Stars > 0)
                    {
                        lastSetupLevel = i;
                    }

                    if (lastSetupLevel > 0)
                    {
                        if (level == null || level.Stars <= 0)
                        {
                            if (i > 1)
                            {
                                // Each gap below the highest starred level is filled with a 3-star
                                // entry worth 48500 plus a Random.Range value of 0..2999, because
                                // the int overload excludes its upper bound; level 1 is never
                                // filled this way.
                                AddLevelProgress(LevelProgress.Create(string.Format("Level {0}", i), 3, 48500 + Random.Range(0, 3000)), null);
                                level = GetLevelProgress(i);
                                Debug.LogFormat("ADD Level {0}, Points: {1}, Stars: {2}", level.LevelNumber, level.Points, level.Stars);
                            }
                        }
                    }
                }

                var nextLevel = -1;
                // When no level here has stars, the first level of the location is opened only if
                // it has no entry yet. For any location after the first, the previous location's
                // last level must also have at least one star.
                if (lastSetupLevel < 0)
                {
                    var level = GetLevelProgress(location.LevelIndexStart);
                    if (level == null)
                    {
                        nextLevel = location.LevelIndexStart;
                        if (j > 0)
                        {
                            var prevLocation = LocationDataBase.Instance.LocationsDatas[j - 1];
                            var prevLevel = GetLevelProgress(prevLocation.LevelIndexEnd);
                            if (prevLevel == null || prevLevel.Stars < 1)
                            {
                                nextLevel = -1;
                            }
                        }
                    }
                }
                else if (lastSetupLevel < LocationDataBase.Instance.LastLocations().LevelIndexEnd)
                {
                    var next = GetLevelProgress(lastSetupLevel + 1);
                    var last = GetLevelProgress(lastSetupLevel);
                    if (next == null && last != null)
                    {
                        nextLevel = lastSetupLevel + 1;
                    }
                }

                // An opened level is added with 0 stars and 0 points; a nextLevel of -1 or 0 adds
                // nothing.
                if (nextLevel > 0)
                {
                    AddLevelProgress(LevelProgress.Create(string.Format("Level {0}", nextLevel), 0, 0), null);
                }
            }
        }
    }
}
