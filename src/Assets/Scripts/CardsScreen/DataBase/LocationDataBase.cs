/*
 * Holds the ordered list of location data in a ScriptableObject asset loaded from Resources. It
 * answers lookups by level, ID or name, finds the next location, and totals levels and stars over
 * all locations. Level lookups treat each LevelIndexStart to LevelIndexEnd range as inclusive and
 * return the first match in list order.
 */
using System.Collections.Generic;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.Model;
using UnityEngine;

namespace Assets.Scripts.CardsScreen.DataBase
{
	[CreateAssetMenu]
	public class LocationDataBase : ScriptableObject
	{
		private const string DATABASE_PATH = "ScriptableObjects/LocationDataBase";
		private static LocationDataBase _instance;

		/// <summary>
		/// Returns _instance when it is set, otherwise the asset loaded from Resources at
		/// DATABASE_PATH.
		/// </summary>
		public static LocationDataBase Instance { get { return _instance ?? Resources.Load<LocationDataBase>(DATABASE_PATH); } }

		[SerializeField]
		public List<LocationStaticData> LocationsDatas;


		/// <summary>
		/// Returns the first location whose inclusive range holds the level, or the default value
		/// when none does.
		/// </summary>
		public LocationStaticData GetLocationStaticDataByLevel(int levelNumber)
		{
			var locationStaticData = LocationsDatas.Find((locationData) =>
			{
				return levelNumber >= locationData.LevelIndexStart && levelNumber <= locationData.LevelIndexEnd;
			});

			return locationStaticData;
		}

		public LocationStaticData GetLocationStaticDataByLocationID(int locationID)
		{
			var locationStaticData = LocationsDatas.Find((locationData) =>
			{
				return locationData.LocationID == locationID;
			});

			return locationStaticData;
		}

        public LocationStaticData FirstLocation()
        {
            return LocationsDatas[0];
        }

		/// <summary>
		/// Last entry, at index Count - 1; the list must not be empty.
		/// </summary>
		public LocationStaticData LastLocations()
		{
			int lastLocationIndex = LocationsDatas.Count;
			return LocationsDatas[lastLocationIndex - 1];
		}

		/// <summary>
		/// Matches on OldLocationName using ordinal string equality.
		/// </summary>
		public LocationStaticData GetLocationStaticDataByLocationName(string locationName)
		{
			var locationStaticData = LocationsDatas.Find((locationData) =>
			{
				return locationData.OldLocationName.Equals(locationName);
			});

			return locationStaticData;
		}

		public bool IsLastLevelInGame(int levelNumber)
		{
			var lastLocationStaticData = LastLocations();

			var isLastLevel = levelNumber == lastLocationStaticData.LevelIndexEnd;
			return isLastLevel;
		}

		public bool IsLastLevelOnLocation(int level)
		{
			var currentLocation = GetLocationStaticDataByLevel(level);
			
			var isLastLevel = currentLocation.LevelIndexEnd == level;
			return isLastLevel;
		}

        /// <summary>
        /// A level in the location at index 2 gives index 3, which is returned when Count is above
        /// 3. When the current location is the last one, or is not found (IndexOf gives -1, so the
        /// index becomes 0), it returns false with a newly constructed LocationStaticData.
        /// </summary>
        public bool TryGetNextLocacationData(int levelCurrent, out LocationStaticData nextLocationData)
        {
            var currentLocation = GetLocationStaticDataByLevel(levelCurrent);
            // IndexOf gives the index of the current location itself; the next one follows it.
            var nextLocationIndex = LocationsDatas.IndexOf(currentLocation) + 1;

            var hasNext = false;

            if (nextLocationIndex > 0 && nextLocationIndex < LocationsDatas.Count)
            {
                hasNext = true;
                nextLocationData = LocationsDatas[nextLocationIndex];
            }
            else
                nextLocationData = new LocationStaticData();

            return hasNext;
        }

        /// <summary>
        /// Sums LevelsOnLocation over every location.
        /// </summary>
        public int TotalLevels()
        {
            var totalLevels = 0;

            foreach (var locationData in LocationsDatas)
            {
                totalLevels += locationData.LevelsOnLocation;
            }

            return totalLevels;
        }

        /// <summary>
        /// Builds a model for each location through LocationFactory and sums its
        /// TotalStarsOnLocation, so each call creates as many models as there are locations.
        /// </summary>
        public int TotalStars()
        {
            var totalStars = 0;

            foreach (var locationData in LocationsDatas)
            {
                var model = LocationFactory.CreateLocationModel(locationData);
                totalStars += model.TotalStarsOnLocation;
            }

            return totalStars;
        }
    }
}
