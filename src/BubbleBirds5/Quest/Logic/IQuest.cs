/*
 * Quest contract: Initialize takes an id, a number, a data file name, saved QuestData and a
 * completion callback. The quest holds a list of ICondition, exposes a title, a description and a
 * float progress, and raises state and progress events that carry itself.
 */
using System;
using System.Collections.Generic;
using CalveVel.Profile;

namespace BubbleBirds5.Quest.Logic {
    public interface IQuest {
        event Action<IQuest> OnChangeState;
        event Action<IQuest> OnChangeProgress;

        string ID { get; }
        QuestState State { get; }
        QuestData ProgressData { get; }
        float Progress { get; }
        bool IsActive { get; set; }
        string Title { get; }
        string Description { get; }

        List<ICondition> CompleteСonditions { get; }

        void Initialize(string id,int number, string dataFileName, QuestData questProgress, Action onComplete);
        void UpdateQuestProgress(QuestData questProgress);

        void ProcessQuestProgress();
        void ProcessQuestComplete();
        bool IsInventoryCollected();

        List<GoalQuestParam> GetCurrentGoalsParams();
    }
}
