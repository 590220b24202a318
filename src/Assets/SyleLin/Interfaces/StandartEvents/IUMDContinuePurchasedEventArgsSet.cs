/*
 * Arguments for a purchased continue: gender, age, level and progress data, currency, energy, the
 * continue type key and whether the user is logged in to Facebook.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDContinuePurchasedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
        [UMDOriginalName("number_of_currency")]
        int NumberOfCurrency { get; }
        [UMDOriginalName("number_of_energy")]
        int NumberOfEnergy { get; }
        /// <summary>
        /// Besides level_number, the set carries max_opened_level, current_level and hero_level,
        /// each as a separate int with its own key.
        /// </summary>
        [UMDOriginalName("max_opened_level")]
        int MaxOpenedLevel { get; }
        [UMDOriginalName("continue_type_key")]
        string ContinueTypeKey { get; }
        [UMDOriginalName("hero_level")]
        int HeroLevel { get; }
        [UMDOriginalName("current_level")]
        int CurrentLevel { get; }
        /// <summary>
        /// LoggedInFb is a bool reported under logged_in_fb.
        /// </summary>
        [UMDOriginalName("logged_in_fb")]
        bool LoggedInFb { get; }
    }
}
