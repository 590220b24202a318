/*
 * Arguments for an app-progress-closed event: gender, age, level number, currency, energy and
 * progress.
 */
using System;

namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppProgressClosedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
        /// <summary>
        /// Uses a single number_of_currency key rather than the separate hard and soft counts in
        /// IUMDAppClosedEventArgsSet.
        /// </summary>
        [UMDOriginalName("number_of_currency")]
        int NumberOfCurrency { get; }
        [UMDOriginalName("number_of_energy")]
        int NumberOfEnergy { get; }
        [UMDOriginalName("progress")]
        int Progress { get; }
    }
}
