/*
 * JSON keys for ranking answers: the levels and players lists, the friends and top tables, each
 * player's uid and name, and the my_place and my_value fields.
 */
namespace Melteria.XsfClient.Modules.Ranking
{
    internal static class Strings
    {
        public const string LEVELS_KEY = "levels";
        public const string PLAYERS_KEY = "players";
        public const string FRIENDS_KEY = "friends";
        public const string TOP_KEY = "top";
        public const string UID_KEY = "uid";
        public const string NAME_KEY = "name";
        public const string MY_PLACE_KEY = "my_place";
        public const string MY_VALUE_KEY = "my_value";
    }
}
