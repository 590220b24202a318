using System.Collections.Generic;
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;

namespace CalveVel.View.Popups
{
    /// <summary>
    /// Keeps the open popups and the dark background; shows and hides at once, with no animation.
    /// The popup shown last is the current one; Hide and OnHideComplete act on it. The dark
    /// background stays on while any sender has asked for it.
    /// </summary>
    public class PopupAnimatedController : Singleton<PopupAnimatedController>
    {
        private readonly List<PopupAnimated> _popups = new List<PopupAnimated>();
        private readonly List<object> _darkBackSenders = new List<object>();

        public bool DarkBackActive
        {
            get { return _darkBackSenders.Count > 0; }
        }

        public PopupAnimated GetCurrentPopup()
        {
            return _popups.Count > 0 ? _popups[_popups.Count - 1] : null;
        }

        /// <summary>
        /// Makes the popup the current one; a popup that animates itself gets only that.
        /// </summary>
        public void Show(PopupAnimated popup)
        {
            _popups.Remove(popup);
            _popups.Add(popup);

            if (popup.isNeedAnimataion)
            {
                popup.BeforeShow();
                NGUITools.SetActive(popup.gameObject, true);
                popup.AfterShow();
            }
        }

        /// <summary>
        /// Hides the current popup.
        /// </summary>
        public void Hide()
        {
            PopupAnimated popup = GetCurrentPopup();
            if (popup == null)
                return;

            if (popup.isNeedAnimataion)
                popup.BeforeHide();

            OnHideComplete();
        }

        /// <summary>
        /// Ends the hide of the current popup: it leaves the list and gets AfterHide.
        /// </summary>
        public void OnHideComplete()
        {
            PopupAnimated popup = GetCurrentPopup();
            if (popup == null)
                return;

            _popups.Remove(popup);
            popup.AfterHide();
        }

        public void ShowDarkBack(object sender)
        {
            if (!_darkBackSenders.Contains(sender))
                _darkBackSenders.Add(sender);

            GameEventManager.ReportActiveDarkBackground(true);
        }

        public void HideDarkBack(object sender)
        {
            _darkBackSenders.Remove(sender);

            if (_darkBackSenders.Count == 0)
                GameEventManager.ReportActiveDarkBackground(false);
        }
    }
}
