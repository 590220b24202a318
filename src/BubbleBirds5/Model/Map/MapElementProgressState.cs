/*
 * The explicit values 0 to 2 rise in this order, and the default value is Disabled.
 */
namespace BubbleBirds5.Model.Map {
    public enum MapElementProgressState {
        Disabled = 0,
        Opened = 1,
        Finished = 2
    }
}
