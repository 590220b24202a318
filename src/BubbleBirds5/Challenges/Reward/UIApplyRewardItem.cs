/*
 * Shows one reward in a popup. It fills in the title, the description and the icons, then after a
 * delay flies icons toward a counter and animates that counter from the amount before the reward
 * to the amount after it, either as a number or as a timer. Timing runs through string-named
 * Invoke calls: Play, then StartMoveItem after delayMove, then the AddItem tweens, then
 * WaitAndEnd, then HideAfterDelay after delayHide, then EndShow after endDelay, then OnHide 0.1 s
 * later. Play cancels pending calls and tweens first, so it can restart while a previous reward is
 * still shown. OnClick jumps straight to EndShow.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using DG.Tweening;
using UnityEngine;

namespace BubbleBirds5.Challenges.Reward
{
    public class UIApplyRewardItem : MonoBehaviour
    {
        [SerializeField] private UILabel lbTitleRewards;
        [SerializeField] private UILabel lbDescriptionRewards;

        [SerializeField] private UISprite[] iconsReward;
        [SerializeField] private UISprite iconsResultReward;

        [SerializeField] private UIMoveIconReward[] moveItems;

        [SerializeField] private UILabel lbCurNumberItem;
        [SerializeField] private UILabel lbAddNumberReward;

        [SerializeField] private Transform transMoveReward;
        [SerializeField] private Transform pointStartMove;
        [SerializeField] private Transform pointEndMove;

        [SerializeField] private Animation anim;
        [SerializeField] private ParticleSystem particle;

        [SerializeField] private GameObject objCurrentNumberItem;

        [SerializeField]
        private float delayMove = 0.7f;

        [SerializeField]
        private float endDelay = 0.7f;

        [SerializeField]
        private float delayHide = 1f;

        [SerializeField]
        private float delayMoveItem = 0.1f;

        [SerializeField]
        private float timeMove = 0.7f;

        private Action<BaseReward> _onComplete;

        private BaseReward _curReward;

        private int itemNumberStart;
        private int itemNumberEnd;
        private Tweener tweenLbNumberItem;
        private Tweener tweenLbScaleItem;
        /// <summary>
        /// Stops the show animation from replaying when Play runs while the popup is already up;
        /// OnHide resets it.
        /// </summary>
        private bool isShow = false;
        private double startTime;
        private double endTime;
        
        public void Play(
            GE_Rewards.ApplyRewardsUI dataEvent,
            BaseReward reward,
            Action<BaseReward> complete = null
        )
        {
            // Hides fly icons left over from a previous Play.
            for (int i = 0; i < moveItems.Length; i++)
            {
                moveItems[i].gameObject.SetActive(false);
            }

            // Invoke and CancelInvoke find methods by name string, so renaming any of these
            // methods breaks the timing chain without a compile error.
            CancelInvoke("OnHide");
            CancelInvoke("StartMoveItem");
            CancelInvoke("HideAfterDelay");
            CancelInvoke("EndShow");
            if (tweenLbNumberItem != null) tweenLbNumberItem.Kill();
            if (tweenLbScaleItem != null) tweenLbScaleItem.Kill();
            _onComplete = complete;

            _curReward = reward;

            NGUITools.SetActive(objCurrentNumberItem, true);
            NGUITools.SetActive(lbAddNumberReward.gameObject, true);


            bool isPermanent = PermanentController.Instance.IsPermanent(reward.type);

            bool isHaveTimer = reward.timer.TotalSeconds > 0;

            gameObject.SetActive(true);
            if (!isShow)
            {
                isShow = true;
                anim.Play("ShowReward", PlayMode.StopAll);
            }

            particle.Play(true);

            lbTitleRewards.text = !dataEvent.showNameRewardsToTitle ? dataEvent.title : reward.Name;
            lbDescriptionRewards.text = dataEvent.description;
            if (isHaveTimer)
            {
                lbAddNumberReward.text = "+" + CalveVel.Helpers.Time.TimeManager.GetStringTimer(reward.timer.TotalSeconds, 2);
            }
            else
            {
                lbAddNumberReward.text = "+" + reward.number;
            }

            TimeSpan outVal = new TimeSpan(0);
            // Assumes the current amount already includes the reward. For example, 120 coins now
            // with a 20-coin reward starts the counter at 100. outVal receives the current timer.
            itemNumberStart = PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(reward.type, ref outVal) - reward.number;
            startTime = outVal.TotalSeconds;

            // An amount captured by the event before the reward was applied takes priority; the
            // timer start is then the current timer minus the reward's timer.
            if (dataEvent.beforeApplyNumberReward.ContainsKey(reward.type))
            {
                itemNumberStart = dataEvent.beforeApplyNumberReward[reward.type];

                startTime = outVal.TotalSeconds - reward.timer.TotalSeconds;
            }

            if (startTime < 0)
            {
                startTime = 0;
            }

            // A start time above zero shows the counter as a timer; otherwise it shows the count.
            if (startTime > 0)
            {
                lbCurNumberItem.text = CalveVel.Helpers.Time.TimeManager.GetStringTimer(startTime, 2);
            }
            else
            {
                lbCurNumberItem.text = itemNumberStart.ToString();
            }
            
            itemNumberEnd = itemNumberStart + reward.number;

            endTime = startTime + reward.timer.TotalSeconds;

            
            var iconNames = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(reward.type);

            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitchWithFade(AudioManager.ClipType.RewardOpenView,
                volumeScale: 1, rndPitchBounds: 4,
                clipArrayId: -1);

            if (iconsReward != null)
            {
                foreach (var icon in iconsReward)
                {
                    icon.spriteName = iconNames;
                }

                if (_curReward.type == TypeReward.SuperPrize)
                {
                    // SuperPrize shows the coin icon as its result icon.
                    iconsResultReward.spriteName = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(TypeReward.Coins);
                }
                else
                {
                    iconsResultReward.spriteName = iconNames;
                }
            }

            // Permanent rewards without a timer hide the counter and never schedule StartMoveItem,
            // so the popup stays up until OnClick.
            if (isPermanent && !isHaveTimer)
            {
                NGUITools.SetActive(objCurrentNumberItem, false);
                NGUITools.SetActive(lbAddNumberReward.gameObject, false);
            }
            else
            {
                Invoke("StartMoveItem", delayMove);
            }
        }

        private void StartMoveItem()
        {
            // Coins give one icon per 5, capped at moveItems.Length; SuperPrize forces one icon,
            // and at least one always flies. For example, 23 coins give 4 icons and 3 coins give
            // 0, raised to 1.
            int iconCount = _curReward.number;

            if (_curReward.type == TypeReward.Coins)
            {
                iconCount = _curReward.number / 5;
            }
            
            int countMoved = Math.Min(moveItems.Length, iconCount);
            
            if (_curReward.type == TypeReward.SuperPrize)
            {
                countMoved = 1;
            }

            if (countMoved <= 0)
            {
                countMoved = 1;
            }
            
            for (int i = 0; i < countMoved; i++)
            {
                // Each icon starts delayMoveItem seconds after the one before it.
                moveItems[i].Move(pointStartMove.position, pointEndMove.position, timeMove, delayMoveItem * i);
            }

            AddItem();
        }

        private void AddItem()
        {
            if (_curReward.timer.TotalSeconds > 0)
            {
                // Both counter tweens last 1 s and wait timeMove, so counting starts as the first
                // icon, which has no stagger, arrives.
                tweenLbNumberItem = DOTween.To(() => startTime, x => startTime = x, endTime, 1)
                    .SetDelay(timeMove)
                    .OnUpdate(() => { lbCurNumberItem.text = CalveVel.Helpers.Time.TimeManager.GetStringTimer(startTime, 2); });
            }
            else
            {
                tweenLbNumberItem = DOTween.To(() => itemNumberStart, x => itemNumberStart = x, itemNumberEnd, 1)
                    .SetDelay(timeMove)
                    .OnUpdate(() => { lbCurNumberItem.text = itemNumberStart.ToString(); });   
            }
            

            // Scales the counter up to 1.6 and back to 1, 0.5 s each way; the second completion
            // drives WaitAndEnd.
            tweenLbScaleItem = lbCurNumberItem.transform.DOScale(1.6f, 0.5f)
                .SetDelay(timeMove)
                .OnComplete(() =>
                {
                    tweenLbScaleItem = lbCurNumberItem.transform.DOScale(1, 0.5f)
                        .OnComplete(WaitAndEnd);
                });
        }

        private void WaitAndEnd()
        {
            Invoke("HideAfterDelay", delayHide);
        }

        private void HideAfterDelay()
        {
            particle.Stop(true);
            // Cancelling first keeps EndShow from being queued twice.
            CancelInvoke("EndShow");
            Invoke("EndShow", endDelay);
        }

        public void OnClick()
        {
            CancelInvoke("StartMoveItem");
            CancelInvoke("EndShow");
            CancelInvoke("OnHide");
            CancelInvoke("HideAfterDelay");

            // Killing by the label as target misses the scale tween, whose target is the
            // transform, so the stored tweens are killed as well.
            DOTween.Kill(lbCurNumberItem);
            if (tweenLbNumberItem != null) tweenLbNumberItem.Kill();
            if (tweenLbScaleItem != null) tweenLbScaleItem.Kill();

            EndShow();
        }

        private void EndShow()
        {
            // _onComplete runs before the hide animation starts, which comes 0.1 s later.
            Invoke("OnHide", .1f);
            if (_onComplete != null)
            {
                _onComplete(_curReward);
            }
        }


        private void OnHide()
        {
            isShow = false;
            anim.Play("HideReward", PlayMode.StopAll);
        }

        private void EndAnimHide()
        {
            gameObject.SetActive(false);
        }
    }
}
