/*
 * Global event switching a timed item, identified by id, on or off.
 */
namespace BubbleBirds5.GlobalEvents
{
    public class GE_TimerItem
    {
        public sealed class ActiveItem : GlobalEvent
        {
            public string id = string.Empty;
            public bool isActive;
        }
    }
}
