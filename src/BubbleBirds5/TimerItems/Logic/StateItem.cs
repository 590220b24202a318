/*
 * Timer item states; none is 0 and the default value.
 */
namespace BubbleBirds5.TimerItems.Logic {
    public enum StateItem {
        none,
        waiting,
        expired,
        noAvaliable
    }
}
