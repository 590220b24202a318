/*
 * Event message reporting a number of collected birds of one colour. Both fields are public and
 * can be changed after construction.
 */
using Assets.Scripts.EventNotificationSystem;
using JetBrains.Annotations;

namespace Assets.Scripts.QuestSystem.EventMessage
{
    public class CollectBirdEventMessage : EventMessageBase
    {
        public BubbleBirds5.Model.Game.Birds.Color BirdColor;
        public int Count;
        public CollectBirdEventMessage(BubbleBirds5.Model.Game.Birds.Color color, int count)
        {
            BirdColor = color;
            Count = count;
        }
    }
}
