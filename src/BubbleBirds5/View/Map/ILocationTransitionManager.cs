namespace BubbleBirds5.View.Map
{
    /// <summary>
    ///     The intent of LocationTransitionManager is to manage transitions between locations.
    /// </summary>
    public interface ILocationTransitionManager
    {
        bool IsCompleteLocationFirst(int levelId);
        bool IsNeedShowNextLocation(int levelId);
        bool IsOpenLocationEarly(int locationId);
        bool IsCompleteLocationEarly(int locationId);
        void SetStateOpenLocation(int locationId, bool val);
        void SetStateCompleteLocation(int locationId, bool val);
    }
}
