/*
 * Read-only view of a parental quest: reactive state and completion reason, start time as a long,
 * and time left. It also carries display data such as name, description, sprite names and lose
 * descriptions.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.StaticData;
using UniRx;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IParentalQuestInformer
    {

        IReadOnlyReactiveProperty<QuestStates> ParentalQuestStates { get; }
        IReadOnlyReactiveProperty<QuestCompleteReason> CompleteReason { get; }
        long StartQuestTime { get; }
        /// <summary>
        /// Время, оставшееся до окончания квеста
        /// </summary>
        TimeSpan TimeLeft { get; }
        string Name { get; }
        string Description { get; }
        string SpriteName { get; }
        string LoseSpriteName { get; }
        List<string> LoseDescriptions { get; }

    }
}
