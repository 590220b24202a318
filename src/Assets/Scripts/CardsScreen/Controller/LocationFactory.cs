/*
 * Builds a location model for the cards screen. When no profile is loaded it fills in random
 * placeholder progress. Otherwise it walks the location's level range in the saved progress and
 * gives each level a state. It then sums these into the location's total stars, an overall state
 * and the number of non-closed levels. Those three values, together with the static data, make up
 * the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using Random = UnityEngine.Random;
using LevelProgress = Assets.Scripts.CardsScreen.Model.LevelProgress;

namespace Assets.Scripts.CardsScreen.Controller
{
    public static class LocationFactory
    {
        /// <summary>
        /// Bounds for the placeholder star counts. The integer Random.Range excludes its upper
        /// bound, so generated values run from 0 to 59.
        /// </summary>
        private const int MAX_STARS_COUNT = 60;
        private const int MIN_STARS_COUNT = 0;

        public static ILocationModel CreateLocationModel(LocationStaticData locationStaticData)
        {
            LocationProgress locationProgress;

            // Without a current profile, every field comes from random values rather than saved
            // progress.
            if (!ProfileControllerAvailable())
            {
                LocationState state = GetRandomState();
                int starsTotal = GetRandomStarsOnLocation();
                int starsCurrent = GetRandomStarsOnLocation();

                locationProgress = LocationProgress.Create(starsTotal, state, GetRandomLocationName(), starsCurrent);
            }
            else
            {
                List<LevelProgress> levelProgresses = GetLevelsProgress(locationStaticData);
                // In this branch the fourth value is the count of non-closed levels, and it
                // becomes the model's CompletedLevels.
                locationProgress = GetLocationProgress(levelProgresses, locationStaticData.NameOriginal);
            }

            return LocationModel.Create(locationStaticData, locationProgress.State,
                locationProgress.TotalStarsCount, locationProgress.CompletedLevels);
        }

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so each enum value is equally likely
        /// and the index never goes past the array.
        /// </summary>
        private static LocationState GetRandomState()
        {
            LocationState[] locationStates =
                Enum.GetValues(typeof(LocationState))
                    .Cast<LocationState>()
                    .ToArray();

            int index = Random.Range(0, locationStates.Length);
            return locationStates[index];
        }

        private static bool ProfileControllerAvailable()
        {
            // Both conditions are needed: the singleton has to exist and it has to hold a loaded
            // profile.
            return PermanentSingleton<ProfileController>.Exist
                  && PermanentSingleton<ProfileController>.Instance.Current != null;
        }

        /// <summary>
        /// Produces one entry per level in the inclusive range, so a start of 10 and an end of 14
        /// gives five entries. A level with no saved record gets its loop index as the number, 0
        /// stars and the Closed state. With no current profile the list is empty, so the location
        /// adds up to 0 stars, Closed and 0 opened.
        /// </summary>
        private static List<LevelProgress> GetLevelsProgress(LocationStaticData staticData)
        {
            List<LevelProgress> levelProgresses = new List<LevelProgress>();
            if (PermanentSingleton<ProfileController>.Instance == null 
                || PermanentSingleton<ProfileController>.Instance.Current == null)
            {
                return levelProgresses;
            }

            var profile = PermanentSingleton<ProfileController>.Instance.Current;
            var progress = profile.GetProgress();

            for (int i = staticData.LevelIndexStart; i <= staticData.LevelIndexEnd; i++)
            {
                ILevelProgress levelProgress = progress.GetLevelProgress(i);

                LocationState levelState = GetLevelState(levelProgress, progress);

                var levelNumber = levelProgress != null ? levelProgress.LevelNumber : i;
                var levelStars = levelProgress != null ? levelProgress.Stars : 0;

                LevelProgress ld = LevelProgress.Create(levelNumber, levelStars, levelState);
                levelProgresses.Add(ld);
            }

            return levelProgresses;
        }

        /// <summary>
        /// Combines the per-level entries into location totals; the location name is only passed
        /// through.
        /// </summary>
        private static LocationProgress GetLocationProgress(List<LevelProgress> levelProgresses, string locationName)
        {
            int totalStarsCount = GetLocationTotalStarsCount(levelProgresses);
            LocationState locationState = GetLocationProgressState(levelProgresses);
            int openedLevelCount = GetOpenedLevelCount(levelProgresses);

            LocationProgress locationProgress = LocationProgress.Create(totalStarsCount, locationState, locationName,
                openedLevelCount);
            return locationProgress;
        }

        private static int GetLocationTotalStarsCount(List<LevelProgress> levelProgresses)
        {
            int starsCount = 0;

            foreach (LevelProgress levelProgress in levelProgresses)
            {
                starsCount += levelProgress.StarsCount;
            }

            return starsCount;
        }

        /// <summary>
        /// A level with no record is Closed. The latest level in progress counts as Passed only if
        /// it is the last level of its location and has stars; otherwise it is CurrentProgress. For
        /// example, if level 25 is the latest, ends its location and has 2 stars, it is Passed and
        /// its location no longer reads as in progress.
        /// </summary>
        private static LocationState GetLevelState(ILevelProgress levelProgress, LevelsProgressComponentBase progress)
        {
            if (levelProgress == null)
            {
                return LocationState.Closed;
            }

            ILevelProgress lastLevelProgress = progress.GetLastLevelProgress();

            if (levelProgress.LevelNumber == lastLevelProgress.LevelNumber)
            {
                bool isLastLevelOnLocation = LocationDataBase.Instance.IsLastLevelOnLocation(levelProgress.LevelNumber);

                if (isLastLevelOnLocation
                    && levelProgress.Stars > 0)
                {
                    return LocationState.Passed;
                }

                return LocationState.CurrentProgress;
            }
            // Earlier levels with stars are marked Passed; the location stays CurrentProgress
            // only while the current level is on it.
            return levelProgress.Stars > 0 ? LocationState.Passed : LocationState.Closed;
        }

        /// <summary>
        /// Counts Passed and CurrentProgress levels alike. For [Passed, CurrentProgress, Closed]
        /// the result is 2.
        /// </summary>
        private static int GetOpenedLevelCount(List<LevelProgress> levelProgresses)
        {
            int levelCount = 0;

            foreach (LevelProgress levelProgress in levelProgresses)
            {
                if (levelProgress.State != LocationState.Closed)
                {
                    levelCount++;
                }
            }

            return levelCount;
        }

        /// <summary>
        /// Any CurrentProgress level wins at once; otherwise any Passed level makes the location
        /// Passed. [Passed, Closed] gives Passed, [Passed, CurrentProgress] gives CurrentProgress,
        /// and an empty list gives Closed.
        /// </summary>
        private static LocationState GetLocationProgressState(List<LevelProgress> levelProgresses)
        {
            LocationState locationState = LocationState.Closed;
            foreach (LevelProgress levelProgress in levelProgresses)
            {
                if (levelProgress.State == LocationState.CurrentProgress)
                {
                    locationState = LocationState.CurrentProgress;
                    break;
                }

                if (levelProgress.State == LocationState.Passed)
                {
                    locationState = LocationState.Passed;
                }
            }
            return locationState;
        }

        private static string GetRandomLocationName()
        {
            string locationName = string.Format("Location_{0}", Random.Range(MAX_STARS_COUNT, MAX_STARS_COUNT));
            return locationName;
        }

        private static int GetRandomStarsOnLocation()
        {
            // The upper bound is excluded, so the result falls between 0 and 59.
            int randomNumber = Random.Range(MIN_STARS_COUNT, MAX_STARS_COUNT);
            return randomNumber;
        }
    }
}
