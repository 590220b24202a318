/*
 * Shows one popup notification. Init stores the notification, its description and a completion
 * callback. Play enables clicks, shows the object, starts the particles and the show animation,
 * plays a sound, and schedules Hide after TimeShow seconds. Hide runs either from that timer or
 * from OnClick, which first runs the notification's own click callback. OnEndAnimation deactivates
 * the object and runs the completion callback. The quest subclass also fills a progress bar and
 * tweens it from the round's start progress to its end progress.
 */
using System;
using BubbleBirds5.Controller;
using static BubbleBirds5.GlobalEvents.GE_Common;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

namespace BubbleBirds5.OwnNotification.UI
{
  public class UIItemNotificationBase : MonoBehaviour
  {
    [NonSerialized]
    public int Id;

    /// <summary>
    /// FormerlySerializedAs keeps values that scenes and prefabs saved under the old lower-case
    /// field names.
    /// </summary>
    [FormerlySerializedAs("timeShow")]
    [SerializeField]
    protected float TimeShow = 3;

    [FormerlySerializedAs("notificationType")]
    [SerializeField]
    public NotificationType NotificationType;

    [FormerlySerializedAs("lbTitle")]
    [SerializeField]
    protected UILabel LbTitle;

    [FormerlySerializedAs("lbDescription")]
    [SerializeField]
    protected UILabel LbDescription;

    [FormerlySerializedAs("anim")]
    [SerializeField]
    protected Animation Anim;

    [FormerlySerializedAs("particle")]
    [SerializeField]
    protected ParticleSystem Particle;

    [FormerlySerializedAs("clickCollider")]
    [SerializeField]
    protected BoxCollider ClickCollider;
    /// <summary>
    /// Set by Init and invoked by OnEndAnimation when it is not null.
    /// </summary>
    protected Action OnCompletedAction;

    /// <summary>
    /// Kept so OnClick can reach the notification's onClick callback. It is reset to null when the
    /// popup ends.
    /// </summary>
    private BubbleBirds5.GlobalEvents.GE_Common.Notification _curNotification = null;

    public virtual void Init(Notification notification, Action completed)
    {
      Id = notification.ID;
      _curNotification = notification;
      LbDescription.text = notification.desription;
      OnCompletedAction = completed;
    }

    public virtual void Play()
    {
      ClickCollider.enabled = true;
      gameObject.SetActive(true);
      Particle.Play(true);
      Anim.Play("NotificationShow");
      AudioManager.Instance.PlayEffect(AudioManager.ClipType.Notification);
      // Invoke finds the method by name, so this string must match the private Hide method.
      Invoke("Hide", TimeShow);
    }

    public virtual void OnEndAnimation()
    {
      _curNotification = null;
      gameObject.SetActive(false);
      if (OnCompletedAction != null)
        OnCompletedAction();
    }

    protected virtual void OnClick()
    {
      AudioManager.Instance.PlayEffect(AudioManager.ClipType.TapButton);
      if (_curNotification != null && _curNotification.onClick != null)
        _curNotification.onClick();
      Hide();
    }

    private void Hide()
    {
      // Turning off the collider stops further clicks from calling Hide again while the hide
      // animation plays.
      ClickCollider.enabled = false;
      // Cancels the pending timer when Hide runs from a click, so the timer cannot replay the hide
      // animation later.
      CancelInvoke("Hide");
      Anim.Play("NotificationHide");
    }
  }

  public class UIItemNotificationQuest: UIItemNotificationBase
  {
    private const string DESCRIPTION_FORMAT = "{0}/{1}";
    [SerializeField] private UIProgressBar _progressBar;
    [SerializeField] private UILabel _progressLabel;
    [SerializeField] private UISprite _objectiveSprite;

    public override void Init(Notification notification, Action completed)
    {
      base.Init(notification, completed);

      if (notification.customData != null)
      {
        // If customData is some other type, the cast gives null and only the base description set
        // by base.Init remains.
        var data = notification.customData as QuestProgress.QuestProgressBase;

        if (data != null)
        {
          _objectiveSprite.spriteName = data.ObjectiveSprite;
          LbDescription.text = string.Format(I2.Loc.ScriptLocalization.Get(data.NotificationTitle), data.TargetLevelProgress);
          _progressLabel.text = string.Format(DESCRIPTION_FORMAT, data.StartLevelProgress, data.TargetLevelProgress);
          // The float casts avoid integer division. For example, start 3 and target 10 set the bar
          // to 0.3, and an end of 7 tweens it to 0.7 over 0.7 seconds. A target of zero gives a
          // non-finite float rather than an exception.
          _progressBar.value = ((float)data.StartLevelProgress/(float)data.TargetLevelProgress);

          var endProgress = ((float) data.EndLevelProgress/(float) data.TargetLevelProgress);
            // Stops any tween still running on this bar from an earlier Init, found through the
            // SetTarget object, so two tweens do not both write the value.
            DOTween.Kill(_progressBar.gameObject);
            DOTween.To(() => _progressBar.value, x => _progressBar.value = x, endProgress, 0.7f)
            .SetEase(Ease.Linear)
            .SetTarget(_progressBar.gameObject)
            .OnUpdate(() =>
            {
              // The cast truncates, so a bar at 0.55 with target 10 shows "5/10".
              var curProgress = (int) (_progressBar.value*data.TargetLevelProgress);
              _progressLabel.text = string.Format(DESCRIPTION_FORMAT, curProgress, data.TargetLevelProgress);
            })
            .OnComplete(() =>
              {
              });
        }
      }
      else //Debug
      {
        // Fixed values used when no custom data is present: the bar starts at 0.5 and tweens to
        // 0.8 over 1.5 seconds. The label shows 10/100 until the first update, which replaces it
        // with the tweened count, such as 50/100.
        var startProgress = 50f;
        var targeLevelProgress = 100f;
        var endProgress = 80f;

        _objectiveSprite.spriteName = "blue_icon";
        LbDescription.text = string.Format(I2.Loc.ScriptLocalization.Get("Quests/ProgressQuest_task4_1"), targeLevelProgress);
        _progressLabel.text = string.Format(DESCRIPTION_FORMAT, 10, 100);
        _progressBar.value = ((float)startProgress/(float)targeLevelProgress);

        var newEndProgress = ((float) endProgress/(float) targeLevelProgress);
          DOTween.Kill(_progressBar.gameObject);
          DOTween.To(() => _progressBar.value, x => _progressBar.value = x, newEndProgress, 1.5f)
          .SetEase(Ease.Linear)
          .SetTarget(_progressBar.gameObject)
          .OnUpdate(() =>
          {
            var curProgress = (int) (_progressBar.value*targeLevelProgress);
            _progressLabel.text = string.Format(DESCRIPTION_FORMAT, curProgress, targeLevelProgress);
          })
          .OnComplete(() =>
            {
            });
      }
    }
  }
}
