/*
 * Reaction that starts a quest. Execute posts a ConditionQuestStartEventMessage carrying QuestName
 * on the global event bus, with this reaction as sender.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.TriggerSystems.Base;

namespace Assets.Scripts.TriggerSystems.Reactions
{
    public class StartQuest : TriggerReact
    {
        public string QuestName;

        #region Public methods

        public override void Execute()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new ConditionQuestStartEventMessage(QuestName));
        }

        #endregion
    }
}
