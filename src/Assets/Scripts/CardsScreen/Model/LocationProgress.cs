/*
 * A value record for one location's progress: total stars, LocationState, location name and
 * completed-level count. It is filled either by the constructor or by the static Create factory,
 * which passes its arguments through unchanged.
 */
using Assets.Scripts.CardsScreen.Model;

namespace Assets.Scripts.CardsScreen.Model
{
    public struct LocationProgress
    {
        public int TotalStarsCount;
        public LocationState State;
        public string LocationName;
        public int CompletedLevels;

        public LocationProgress(int totalStarsCount, LocationState state, string locationName, int completedLevels)
        {
            TotalStarsCount = totalStarsCount;
            State = state;
            LocationName = locationName;
            CompletedLevels = completedLevels;
        }

        public static LocationProgress Create(int totalStarsCount, LocationState state, string locationName, int completedLevels)
        {
            return new LocationProgress (totalStarsCount, state, locationName, completedLevels);
        }
    }
}
