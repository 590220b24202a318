/*
 * Arguments for an app-closed event: gender, age, energy, hard and soft currency counts, progress
 * and level number. Each property is tagged with a snake_case UMDOriginalName string that differs
 * from its C# name.
 */
using System;

namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppClosedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("number_of_energy")]
        int NumberOfEnergy { get; }
        [UMDOriginalName("number_of_hard_currency")]
        int NumberOfHardCurrency { get; }
        [UMDOriginalName("number_of_soft_currency")]
        int NumberOfSoftCurrency { get; }
        [UMDOriginalName("progress")]
        int Progress { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
