/*
 * Arguments for a used boost: gender, age, level, currency and energy counts, the boost type,
 * moves left and the remaining objectives.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDBoostUsedEventArgsSet : IUMDBaseEventArgs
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
        /// Hard and soft currency are reported separately here, alongside the combined
        /// number_of_currency.
        /// </summary>
        [UMDOriginalName("number_of_hard_currency")]
        int NumberOfHardCurrency { get; }
        [UMDOriginalName("number_of_soft_currency")]
        int NumberOfSoftCurrency { get; }
        [UMDOriginalName("type_of_boost")]
        UMDBoostType TypeOfBoost { get; }
        [UMDOriginalName("moves_left")]
        int MovesLeft { get; }
        /// <summary>
        /// ObjectivesLeft is an int array, the only array-typed property in these argument sets, so
        /// a single event can carry several objective counts.
        /// </summary>
        [UMDOriginalName("objectives_left")]
        int[] ObjectivesLeft { get; }
    }
}
