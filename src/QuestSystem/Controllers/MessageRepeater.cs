/*
 * Subscribes itself to the global event system when constructed. For each scene load complete
 * message, it posts a CheckEventStateMessage with the same sender, so every scene load is followed
 * by a state check message.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using QuestSystem.EventMessage;
using QuestSystem.Interfaces;

namespace QuestSystem.Controllers
{
    public sealed class MessageRepeater : IMessageRepeater,
        IHandleEventMessage<SceneLoadCompleteMessage>
    {
        public MessageRepeater()
        { 
            EventNotificationSystem.Global.Subscribe(this);
        }

        public void Handle(object sender, SceneLoadCompleteMessage eventMessage)
        {
            // Passes on the original sender rather than this object.
            EventNotificationSystem.Global.Post(sender, new CheckEventStateMessage());
        }
    }
}
