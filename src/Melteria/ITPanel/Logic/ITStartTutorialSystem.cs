/*
 * A debug button that starts the named tutorial by posting a StartTutorialMessage through the
 * global notification system.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TutorialSystem.EventMessage;

namespace Melteria.ITPanel.Logic
{
    public class ITStartTutorialSystem : ITButton
    {
        string _nameTutorial = string.Empty;

        public ITStartTutorialSystem(string label, string nameTutorial)
        {
            _nameTutorial = nameTutorial;
            // Example: label "Tutorial" and name "intro" give "Tutorial: intro".
            Label = string.Format("{0}: {1}", label, nameTutorial);
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        protected override void OnClick()
        {
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(_nameTutorial));
        }
    }
}
