/*
 * Quest condition contract: Initialize gets an id, JSON params, saved ConditionData and a
 * completion callback, and UpdateQuestProgress feeds in new data. State and progress changes are
 * raised as events that carry the condition itself.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using CalveVel.Profile;

namespace BubbleBirds5.Quest.Logic {
    public interface ICondition {
        event Action<ICondition> OnChangeState;
        event Action<ICondition> OnChangeProgress;

        string ID { get; }
        ConditionState State { get; }
        float Progress { get; }
        bool IsActive { get; set; }

        List<GoalQuestParam> GoalsConditionData { get; }

        void Initialize(string id, JSONObject conditionParams, ConditionData progress, Action onComplete);
        void UpdateQuestProgress(ConditionData questProgress);
        void ProcessQuestProgress();
        void ProcessComplete();
    }
}
