// Stand-in for Google Play Games' generated GPGSIds: the achievement constants AchievementNameAlias names, with made-up ids.
public static class GPGSIds
{
    public const string achievement_swapper = "achievement_1";
    public const string achievement_rescuer = "achievement_2";
    public const string achievement_nesting = "achievement_3";
    public const string achievement_streaking = "achievement_4";
    public const string achievement_explosive = "achievement_5";
    public const string achievement_colorful = "achievement_6";
    public const string achievement_blue_hero = "achievement_7";
    public const string achievement_red_hero = "achievement_8";
    public const string achievement_yellow_hero = "achievement_9";
    public const string achievement_green_hero = "achievement_10";
    public const string achievement_purple_hero = "achievement_11";
    public const string achievement_uncaged = "achievement_12";
    public const string achievement_superstar = "achievement_13";
    public const string achievement_swap_city = "achievement_14";
    public const string achievement_freezing = "achievement_15";
    public const string achievement_real_star = "achievement_16";
    public const string achievement_king_lucky = "achievement_17";
    public const string achievement_social_champion = "achievement_18";
}
