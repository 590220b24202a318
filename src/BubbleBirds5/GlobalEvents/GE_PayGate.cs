/*
 * Global event reporting a pay gate state change by its id, which defaults to empty.
 */
using BubbleBirds5.Leaderboard;

namespace BubbleBirds5.GlobalEvents
{    
    public class GE_PayGate
    {
        public sealed class ChangeStatePayGate : GlobalEvent
        {
            public string idPayGate = string.Empty;
        }
    }
}
