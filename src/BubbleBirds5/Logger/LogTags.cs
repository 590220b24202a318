/*
 * String constants used as log tags, each starting with a hash sign.
 */
namespace BubbleBirds5.Logger {
    //classes for tags
    public static class LogTags {
        public const string LOCATION_MANAGER = "#LocationManager";
        public const string LEVEL_PROGRESS = "#LevelProgress";
        public const string EXTENDED_LOADING = "#ExtendedLoading";
    }
}
