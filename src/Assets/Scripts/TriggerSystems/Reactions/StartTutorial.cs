/*
 * Reaction that starts a tutorial. Execute posts a StartTutorialMessage carrying TutorialName on
 * the global event bus, with this reaction as sender.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TutorialSystem.EventMessage;

namespace Assets.Scripts.TriggerSystems.Reactions
{
    public class StartTutorial : TriggerReact
    {
        public string TutorialName;

        #region Public methods

        public override void Execute()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new StartTutorialMessage(TutorialName));
        }

        #endregion
    }
}
