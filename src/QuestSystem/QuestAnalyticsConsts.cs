/*
 * Constant strings for quest event analytics, grouped into one event name, result values, event
 * names, parameter keys and source values. These are compile-time constants, so any assembly that
 * references them embeds the values and must be rebuilt after a change.
 */
namespace QuestSystem
{
    public class QuestAnalyticsConsts
    {
        public const string EventName = "Cats attack";
        
        /// <summary>
        /// Result values, written to match the EventResultParamKey parameter.
        /// </summary>
        public const string ResultTimeoutValue = "time_out";
        public const string ResultPassValue = "passed";
        
        public const string EventStartEventName = "event_presented";
        public const string EventWindowOpenEventName = "event_opened";
        public const string EventTutorialEventName = "event_tutorial";
        public const string EventPrizeEventName = "event_prize";
        public const string EventEndEventName = "event_end";
        public const string TaskCompleteEventName = "event_quest_task_completed";

        //Param Keys
        public const string QuestIdParamKey = "quest_id";
        public const string EventNameParamKey = "event_name";
        public const string LevelNumberParamKey = "level_number";
        /// <summary>
        /// This key holds the same string as EventWindowOpenEventName.
        /// </summary>
        public const string EventOpenParamKey = "event_opened";
        public const string SourceParamKey = "location";
        public const string TutorialIdParamKey = "step";
        public const string EventResultParamKey = "result";
        public const string TaskIdParamKey = "task_id";

        //Source Values
        public const string SourceQuestButtonValue = "QuestButton";
        public const string SourceQuestNewsValue = "QuestNews";
        public const string SourceQuestCompleteValue = "QuestComplete";
    }
}
