/*
 * Comparison direction used in progress conditions, together with their string keys. Less is zero
 * and More is one.
 */
namespace Melteria.XsfClient.Modules.Progress
{
    public enum ConditionComparer
    {
        Less = 0,
        More = 1,
    }

    internal static class Strings
    {
        public const string CHECK_KEY = "check";
        public const string MORE_KEY = "more";
        public const string LESS_KEY = "less";
        public const string LIVES_TIMER_KEY = "lives_timer";
    }
}
