namespace Assets.Scripts.CardsScreen.Model
{
    /// <summary>
    /// Read-only data for one location card in the carousel.
    /// </summary>
    public interface ILocationModel
    {
        LocationStaticData StaticData { get; }

        /// <summary>
        /// Total number of stars that can be earned on this location.
        /// </summary>
        int TotalStarsOnLocation { get; }

        /// <summary>
        /// CompletedLevels is only meaningful when this is Passed or CurrentProgress.
        /// </summary>
        LocationState CurrentState { get; }

        /// <summary> Только в состояниях CurrentProgress и Passed имеет смысл. Кол-во пройденных уровней на карте </summary>
        int CompletedLevels { get; }
    }

    /// <summary> Статус карты(локации) </summary>
    public enum LocationState
    {
        /// <summary>Закрыто. </summary>
        Closed = 0,

        /// <summary> Пройдено </summary>
        Passed = 1,

        /// <summary> Нахождение игрока на карте </summary>
        CurrentProgress = 2
    }
}
