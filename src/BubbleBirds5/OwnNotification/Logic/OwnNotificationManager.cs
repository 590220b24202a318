/*
 * Shows queued notifications one at a time through a single UIItemNotification, which is cloned
 * from a template under startPointPlay on enable. PlayNextNotification peeks at the controller's
 * head and plays it only when nothing is playing and no loading screen is shown. When the UI item
 * completes, EndPlayNotification removes the entry from the controller and tries the next one.
 * New-registration events and the loading screen closing both retry. A cancel event for the
 * playing ID ends that notification at once.
 */
using UnityEngine;
using BubbleBirds5.OwnNotification.UI;
using BubbleBirds5.GlobalEvents;
using CalveVel.Profile;

namespace BubbleBirds5.OwnNotification.Logic
{
    public class OwnNotificationManager : MonoBehaviour
    {
        [SerializeField]
        UIItemNotification exampleNotification;

        [SerializeField]
        Transform startPointPlay;

        private GE_Common.Notification playNotification;
        private UIItemNotification uiPlayNotification;

        private bool canShowNextNotification = true;

        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.RegisterNewNotification>(OnAddNotification);
            GEvents.AddListener<GE_Common.CancelNotification>(OnCancelNotification);
            GEvents.AddListener<GE_Common.ChangeShowLoading>(OnShowViewLoading);
            // The UI instance must exist before PlayNextNotification, which calls Init and Play on
            // it.
            CreateUINotification();
            PlayNextNotification();
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.RegisterNewNotification>(OnAddNotification);
            GEvents.RemoveListener<GE_Common.CancelNotification>(OnCancelNotification);
            GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnShowViewLoading);
        }

        void OnAddNotification(GE_Common.RegisterNewNotification param)
        {
            PlayNextNotification();
        }

        private void OnShowViewLoading(GE_Common.ChangeShowLoading data)
        {
            // While loading is shown, a notification already playing carries on; only starting new
            // ones is blocked.
            canShowNextNotification = !data.isShow;

            if (canShowNextNotification)
            {
                PlayNextNotification();
            }
        }

        private void OnCancelNotification(GE_Common.CancelNotification data)
        {
            // Only the notification currently on screen is handled here; queued ones are dropped
            // by the controller. OnEndAnimation skips the hide animation and, through the
            // completion callback, reaches EndPlayNotification.
            if (playNotification != null && uiPlayNotification != null && playNotification.ID == data.idNotification)
            {
                uiPlayNotification.OnEndAnimation();
            }
        }

        void PlayNextNotification()
        {
            if (playNotification != null || !canShowNextNotification)
                return;

            // GetNotification only peeks; the entry stays in the controller until
            // EndPlayNotification removes it.
            playNotification = OwnNotificationController.Instance.GetNotification();

            if (playNotification != null)
            {
                uiPlayNotification.Init(playNotification, EndPlayNotification);
                uiPlayNotification.Play();
            }
        }

        void EndPlayNotification()
        {
            OwnNotificationController.Instance.RemoveNotification(playNotification);
            // Must be cleared before the retry, or the guard in PlayNextNotification would return
            // at once.
            playNotification = null;

            PlayNextNotification();
        }

        void CreateUINotification()
        {
            var go = Instantiate(exampleNotification.gameObject);
            go.name = exampleNotification.gameObject.name;
            go.transform.SetParent(startPointPlay);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.transform.rotation = Quaternion.identity;

            // Kept inactive until Play activates it.
            go.SetActive(false);

            uiPlayNotification = go.GetComponent<UIItemNotification>();
        }

        void OnClick()
        {
            if (playNotification != null && playNotification.onClick != null)
            {
                playNotification.onClick();
            }
        }
    }

}
