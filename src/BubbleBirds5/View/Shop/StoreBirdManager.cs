/*
 * Drives a bird animation and a no-ads label from the user's payable state. On enable it applies
 * the shop manager's current state immediately, and while enabled it follows ChangeStatePayble
 * events.
 */
using BubbleBirds5.View;
using CalveVel.Helpers.Singleton;
using UnityEngine;
using BubbleBirds5.GlobalEvents;
using CalveVel.Controller;
using static BubbleBirds5.GlobalEvents.GE_Shop;

namespace BubbleBirds5.View.Shop
{
    public class StoreBirdManager : MonoBehaviour
    {
        [SerializeField]
        private Animator _animBird;

        [SerializeField]
        private GameObject _noAdsLabel;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset, which fills in the
        /// animator from this same GameObject.
        /// </summary>
        private void Reset()
        {
            _animBird = GetComponent<Animator>();
        }

        private void OnEnable()
        {
            GEvents.AddListener<ChangeStatePayble>(OnChangePayble);
            SetStateBird(PermanentSingleton<ShopManager>.Instance.IsUserPayable, true);            
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<ChangeStatePayble>(OnChangePayble);
        }

        private void OnChangePayble(ChangeStatePayble data)
        {
            SetStateBird(data.isPayble);
        }

        /// <summary>
        /// With fast set and hideBadge true, the FastHide trigger fires instead of the HideBadge
        /// bool being animated. A false state always just sets the bool. The no-ads label is hidden
        /// here when hideBadge is true and is never shown again by this method.
        /// </summary>
        private void SetStateBird(bool hideBadge, bool fast = false)
        {
            if (fast)
            {
                if (hideBadge)
                    _animBird.SetTrigger("FastHide");
                else
                    _animBird.SetBool("HideBadge", hideBadge);
            }
            else
                _animBird.SetBool("HideBadge", hideBadge);

            if (hideBadge)
                NGUITools.SetActive(_noAdsLabel, false);
        }

        /// <summary>
        /// These context-menu entries let the normal (non-fast) hide and show paths be tried in the
        /// editor.
        /// </summary>
        [ContextMenu("TestHide")]
        private void TestHide()
        {
            SetStateBird(true);
        }

        [ContextMenu("TestShow")]
        private void TestShow()
        {
            SetStateBird(false);
        }
    }
}
