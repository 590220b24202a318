// Stand-in for the game's missing PopupParameters: the base of the values a PopupCustom is shown with.
namespace CalveVel.View.Popups
{
    /// <summary>
    /// Each popup derives its own parameters from this class.
    /// </summary>
    public class PopupParameters
    {
    }
}
