/*
 * A default int timeout and two float ad loading intervals. The intervals use float, the same type
 * as IDelayedActionScheduler.Schedule's delay.
 */
namespace Melteria.AdClient.Consts {
    public static class Consts {
        public const int DEFAULT_TIMEOUT = 10000;
        public const float AD_LOADING_INTERVAL = 5000f;
        public const float AD_LOADING_SHORT_INTERVAL = 1000f;
    }
}
