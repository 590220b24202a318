/*
 * A quest that advances its completion conditions one at a time. On completion it hides the quest
 * view and moves to the meta map. Only after that does it play the build animation for this
 * quest's ID, complete every condition and close the quest.
 */
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using BubbleBirds5.Quest.View;
using BubbleBirds5.Controller;
using BubbleBirds5.MetaGame.Controller;

namespace BubbleBirds5.Quest.Logic
{
    [System.Serializable]
    public class MetaMapBuilding : QuestBase
    {
        public MetaMapBuilding() : base() { }

        protected override void OnInit() { }

        protected override QuestState ValidateState()
        {
            return base.ValidateState();
        }

        /// <summary>
        /// Only the first condition that is not yet completed is advanced on each call, so
        /// conditions progress strictly in list order.
        /// </summary>
        public override void ProcessQuestProgress()
        {
            foreach (var condition in CompleteСonditions)
            {
                if (condition.State != ConditionState.completed)
                {
                    condition.ProcessQuestProgress();
                    break;
                }
            }

            base.ProcessQuestProgress();
        }

        /// <summary>
        /// If no QuestView is found, nothing happens: the quest is not closed and the base
        /// completion does not run.
        /// </summary>
        public override void ProcessQuestComplete()
        {
            var view = Singleton<UIController>.Instance.Get<QuestView>();

            if (view != null)
            {
                view.CustomHide(() =>
                {
                    PermanentSingleton<MetaGameController>.Instance.GoToMetaMap(() => {
                        ProcessMetaMapBuilding();
                    });
                });
            }
        }

        /// <summary>
        /// Runs in the callback after the map transition, so State is already closed before the
        /// base completion runs.
        /// </summary>
        private void ProcessMetaMapBuilding()
        {
            PermanentSingleton<MetaGameController>.Instance.AnimationBuild(ID);

            foreach (var condition in CompleteСonditions)
            {
                condition.ProcessComplete();
            }

            State = QuestState.closed;

            base.ProcessQuestComplete();
        }
    }
}
