/*
 * Shared quest view timings; DURATION_BUBBLE_HELP is the help bubble's lifetime in seconds.
 */
namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestViewConsts
    {
        public const float TIME_UPDATE_INTERVAL = 1f;
        public const float DURATION_BUBBLE_HELP = 3f;
        public const float HINT_DURATION = 5f;
    }
}
