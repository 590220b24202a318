namespace CalveVel.View.Popups
{
    /// <summary>
    /// The base of the values a PopupCustom is shown with.
    /// Each popup derives its own parameters from this class.
    /// </summary>
    public class PopupParameters
    {
    }
}
