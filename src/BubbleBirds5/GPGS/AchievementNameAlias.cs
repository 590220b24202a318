/*
 * Maps challenge IDs to constant names. PlayGameManager first looks a challenge ID up here, then
 * resolves the resulting name through a name-to-value table built from the GPGSIds constants to
 * reach the actual achievement ID.
 */
using System.Collections.Generic;

namespace BubbleBirds5.GPGS
{
    public static class AchievementNameAlias
    {
        /// <summary>
        /// Values must match GPGSIds constant names exactly. Keys and values do not always mirror
        /// each other; for example, PlayLuckyBox maps to achievement_king_lucky.
        /// </summary>
        public static readonly Dictionary<string, string> AchievementsAlias = new Dictionary<string, string>
        {
            {"Swapper", "achievement_swapper"},
            {"Rescuer", "achievement_rescuer"},
            {"Nesting", "achievement_nesting"},
            {"Streaking", "achievement_streaking"},
            {"Explosive", "achievement_explosive"},
            {"Colorful", "achievement_colorful"},

            {"BlueHero", "achievement_blue_hero"},            
            {"RedHero", "achievement_red_hero"},
            {"YellowHero", "achievement_yellow_hero"},
            {"GreenHero", "achievement_green_hero"},
            {"PurpleHero", "achievement_purple_hero"},
            
            {"Uncaged", "achievement_uncaged"},
            {"Superstar", "achievement_superstar"},

            {"SwapCity", "achievement_swap_city"},
            {"Freezing", "achievement_freezing"},
            {"RealStar", "achievement_real_star"},

            {"PlayLuckyBox", "achievement_king_lucky"},
            {"SocialChampion", "achievement_social_champion"},
        };
    }
}
