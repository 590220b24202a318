/*
 * Displays one notification. Init fills the icon, title, description and reward sprite and lays
 * out the labels. Play activates the object, starts the particles, show animation and sound, and
 * schedules Hide after timeShow seconds. Hide runs on that timer or on a click; it disables the
 * click collider and plays the hide animation. OnEndAnimation deactivates the object, clears the
 * current notification and calls the completion callback, which the manager uses to move on to the
 * next queued item.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using CalveVel.Profile;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.OwnNotification.UI
{
    public class UIItemNotification : MonoBehaviour
    {
        [SerializeField]
        UITexture icon;

        [SerializeField]
        UISprite reward;

        [SerializeField]
        UILabel lbTitle;

        [SerializeField]
        UILabel lbDescription;

        [SerializeField]
        Animation anim;

        [SerializeField]
        ParticleSystem particle;

        [SerializeField]
        float timeShow = 3;

        [SerializeField]
        BoxCollider clickCollider;

        [SerializeField]
        int _defaultLabelWidth = 470;

        [SerializeField]
        int _fullLabelWidth = 750;

        private System.Action onCompleted;
        private GE_Common.Notification curNotification;

        public void Init(GE_Common.Notification notification, System.Action completed)
        {
            curNotification = notification;

            icon.mainTexture = notification.icon;
            // The icon widget is hidden whenever the notification has no texture.
            if (icon.mainTexture == null)
            {
                NGUITools.SetActive(icon.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(icon.gameObject, true);
            }

            lbTitle.text = notification.title;
            lbDescription.text = notification.desription;
            onCompleted = completed;

            // Three layouts follow. With a reward, labels sit at x 0 at the default width and the
            // reward sprite is shown. With only an icon, labels move to x 80 at the default width.
            // With neither, labels sit at x 0 at the full width (750 vs 470 by default).
            if (notification.reward != null)
            {
                reward.spriteName = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(notification.reward.type);
                lbTitle.transform.localPosition = new Vector3(0, lbTitle.transform.localPosition.y);
                lbDescription.transform.localPosition = new Vector3(0, lbDescription.transform.localPosition.y);

                lbTitle.width = _defaultLabelWidth;
                lbDescription.width = _defaultLabelWidth;
                NGUITools.SetActive(reward.gameObject, true);
            }
            else
            {
                if (icon.mainTexture != null)
                {
                    lbTitle.transform.localPosition = new Vector3(80, lbTitle.transform.localPosition.y);
                    lbDescription.transform.localPosition = new Vector3(80, lbDescription.transform.localPosition.y);

                    lbTitle.width = _defaultLabelWidth;
                    lbDescription.width = _defaultLabelWidth;
                    NGUITools.SetActive(reward.gameObject, false);
                }
                else
                {
                    lbTitle.transform.localPosition = new Vector3(0, lbTitle.transform.localPosition.y);
                    lbDescription.transform.localPosition = new Vector3(0, lbDescription.transform.localPosition.y);

                    lbTitle.width = _fullLabelWidth;
                    lbDescription.width = _fullLabelWidth;
                    NGUITools.SetActive(reward.gameObject, false);
                }
            }
        }

        public void Play()
        {
            // Re-enabled on each play because Hide disables it.
            clickCollider.enabled = true;
            gameObject.SetActive(true);
            particle.Play(true);
            anim.Play("NotificationShow");

            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.Notification, 1f, 1f, -1);
            // Scheduled by method name. Hide cancels any pending call, so an early click does not
            // trigger a second hide animation.
            Invoke("Hide", timeShow);
        }

        private void Hide()
        {
            clickCollider.enabled = false;
            CancelInvoke("Hide");
            anim.Play("NotificationHide");
        }

        public void OnClick()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);

            if (curNotification != null && curNotification.onClick != null)
            {
                curNotification.onClick();
            }

            // After the notification's action runs, hiding disables the collider so further clicks
            // are ignored.
            Hide();
        }

        public void OnEndAnimation()
        {
            // Cleared before the callback, so a later click has no action to run.
            curNotification = null;
            gameObject.SetActive(false);
            if (onCompleted != null)
                onCompleted();
        }
    }
}
