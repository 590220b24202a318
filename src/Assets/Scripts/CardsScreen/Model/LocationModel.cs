/*
 * Bundles a location's static data with its progress state, its star total and its completed-level
 * count. All four values are set once in the constructor and have private setters, so only this
 * class can change them.
 */
namespace Assets.Scripts.CardsScreen.Model
{
    public class LocationModel : ILocationModel
    {
        public LocationModel(LocationStaticData staticData, LocationState state, int totalStarsOnLocation, int completedLevels)
        {
            StaticData = staticData;
            CurrentState = state;
            TotalStarsOnLocation = totalStarsOnLocation;
            CompletedLevels = completedLevels;
        }

        public LocationStaticData StaticData { get; private set; }

        public LocationState CurrentState { get; private set;  }

        public int TotalStarsOnLocation { get; private set; }

        public int CompletedLevels { get; private set; }

        /// <summary>
        /// Returns the new instance typed as ILocationModel. Arguments are stored as given, with no
        /// range checks on the star or level counts.
        /// </summary>
        public static ILocationModel Create(LocationStaticData staticData, LocationState state , int totalStarsOnLocation, int completedLevels)
        {
            return new LocationModel(staticData, state, totalStarsOnLocation, completedLevels);
        }
    }
}
