namespace CalveVel.View.Popups
{
    /// <summary>
    /// An animated popup that UIController initialises once and shows with parameters.
    /// UIController calls Init once for each PopupCustom under it; Show(param) is overridden by the
    /// popups that read their parameters and then call base.Show(param).
    /// </summary>
    public class PopupCustom : PopupAnimated
    {
        public virtual void Init()
        {
        }

        public virtual void Show(PopupParameters param = null)
        {
            base.Show();
        }
    }
}
