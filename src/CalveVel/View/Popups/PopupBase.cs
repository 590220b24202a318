using System;
using UnityEngine;

namespace CalveVel.View.Popups
{
    /// <summary>
    /// A popup MonoBehaviour that keeps its shown state and reports each show and hide.
    /// Show and Hide only change Showed and raise ShowPopup / HidePopup; the derived popups switch
    /// their GameObject on and off.
    /// </summary>
    public class PopupBase : MonoBehaviour, IPopup
    {
        public static event Action<IPopup> ShowPopup;
        public static event Action<IPopup> HidePopup;

        /// <summary>
        /// When false the popup runs its own show and hide animation and PopupAnimatedController
        /// leaves BeforeShow, AfterShow and BeforeHide to it.
        /// </summary>
        public bool isNeedAnimataion = true;

        public bool Showed { get; protected set; }

        public virtual void Show()
        {
            Showed = true;
            SetHandlers();
        }

        /// <summary>
        /// Tells the ShowPopup listeners this popup is shown; popups that show themselves without
        /// Show call it after setting Showed.
        /// </summary>
        protected void SetHandlers()
        {
            if (ShowPopup != null)
                ShowPopup(this);
        }

        public virtual void Hide()
        {
            Showed = false;
            if (HidePopup != null)
                HidePopup(this);
        }

        public virtual void ShowAsync(Action<IPopup> callback)
        {
            Show();
            if (callback != null)
                callback(this);
        }

        public virtual void HideAsync(Action<IPopup> callback)
        {
            Hide();
            if (callback != null)
                callback(this);
        }

        public virtual void OnBackButtonClicked()
        {
            Hide();
        }
    }
}
