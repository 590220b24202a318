/*
 * Arguments for showing boost info: level number, where it was opened from, which boost, lives,
 * and hard and soft currency, with no gender or age.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDBoostInfoPresentedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
        [UMDOriginalName("place_from")]
        string PlaceFrom { get; }
        /// <summary>
        /// BoostName is typed UMDBoostType rather than string, even though its key is boost_name.
        /// </summary>
        [UMDOriginalName("boost_name")]
        UMDBoostType BoostName { get; }
        [UMDOriginalName("lives")]
        int Lives { get; }
        [UMDOriginalName("hard_currency")]
        int HardCurrency { get; }
        [UMDOriginalName("soft_currency")]
        int SoftCurrency { get; }
    }
}
