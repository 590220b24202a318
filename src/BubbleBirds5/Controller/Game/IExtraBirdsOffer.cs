namespace BubbleBirds5.Controller.Game
{
    /// <summary>
    /// A way of offering extra birds when a level runs out of moves; IsActive says whether this
    /// offer applies now. OnInit and OnDestroy follow the offering controller's life.
    /// </summary>
    public interface IExtraBirdsOffer
    {
        bool IsActive { get; }
        void OnInit();
        void OnDestroy();
    }
}
