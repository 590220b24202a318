/*
 * Shows one reward box in a pick-a-box lottery; SetDataReward fills its icon and amount, and an
 * owner drives it through SetState. preShowReward resets colors, locks the button and plays the
 * preview; unavailable rewards are shown as their coin value. shooseReward unlocks the button, so
 * a tap marks this box chosen and raises onChooseItem. afterChooseReward either opens this box on
 * the front sorting layers or dims it and opens it four seconds later, and none restores the
 * layers and clears the open flags. Init must run before taps are reported.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.RewardAds.Model;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.RewardAds.View
{
    /// <summary>
    /// ОТОБРАЖЕНИЕ ОДНОГО ЭЛЕМЕНТА
    /// </summary>
    public class UIItemAdsReward : MonoBehaviour
    {
        /// <summary>
        /// Raised only from OnChooseItem while the state is shooseReward, passing this item so the
        /// listener knows which box was picked.
        /// </summary>
        public event Action<UIItemAdsReward> onChooseItem;

        [SerializeField]
        private UISprite iconReward;

        [SerializeField]
        private UILabel numberReward;

        [SerializeField]
        private UIButton btnGetReward;
        
        [SerializeField]
        private Animator anim;

        /// <summary>
        /// Sorting orders applied by SendLayerToFront; with the defaults an opened box moves its
        /// reward panel from 11 to 15 and its cover panel from 13 to 17.
        /// </summary>
        [HeaderAttribute("Layers for animation")]
        [SerializeField]
        private int _layerRewardNormal = 11;
        [SerializeField]
        private int _layerRewardFront = 15;

        [SerializeField]
        private int _layerCoverNormal = 13;
        [SerializeField]
        private int _layerCoverFront = 17;

        [SerializeField]
        private UIPanel frontPanelBox;
        [SerializeField]
        private UIPanel coverPanelBox;
        [SerializeField]
        private UIPanel rewardPanel;
        [SerializeField]
        private UISprite[] sprBox;

        [SerializeField]
        private UIWidget[] widgetsReward;
        
        [SerializeField]
        private BoxCollider colliderTap;

        [SerializeField]
        private DataItemRewardAds _curDataReward;

        /// <summary>
        /// Starts at none, so an initial SetState(none) returns early and does not reset the
        /// animator flags.
        /// </summary>
        private StateAdsReward curStateItem = StateAdsReward.none;

        /// <summary>
        /// Set by a tap in the choose state and read by afterChooseReward to pick the selected or
        /// the other-box path; cleared on preShowReward.
        /// </summary>
        private bool isChoosed = false;

        private bool canTapOnItem = false;

        /// <summary>
        /// Value animated by SetColorBoxAnim; the tween's OnUpdate copies it onto the box sprites
        /// each step.
        /// </summary>
        private Color animColorBox = Color.white;

        private void OnDisable()
        {
            // OpenOtherBox is scheduled by name in OnShowRewardAnotherItem, so disabling the box
            // drops a pending delayed open; tweens targeted at animColorBox are killed too.
            CancelInvoke("OpenOtherBox");
            DOTween.Kill(animColorBox);
        }

        public void Init()
        {
            // Each call adds one more delegate, so calling Init again makes one tap call
            // OnChooseItem more than once.
            btnGetReward.onClick.Add(new EventDelegate(OnChooseItem));
        }

        public DataItemRewardAds DataReward => _curDataReward;

        public void SetDataReward(DataItemRewardAds data)
        {
            _curDataReward = data;

            // Null data is logged and the icon is left as it was, but _curDataReward is still
            // replaced with null.
            if (_curDataReward == null)
            {
                Debug.LogError("Error data ads reward");
                return;
            }

            // Unavailable rewards show their coin value from the moment data is set.
            UpdateIcon(!_curDataReward.IsAvaliable);
        }

        public void Jump()
        {
            AudioManager.Instance.PlayEffect(AudioManager.ClipType.LotteryBoxJump);
            anim.SetTrigger("Jump");
        }

        #region Pre show rewards

        /// <summary>
        /// Показ банок с подарками
        /// </summary>      
        private void StartAnimPreShowRewards()
        {
            AnimPreShow();

            // The preview first draws the real reward and then, for unavailable rewards,
            // overwrites it with the coin icon and cost.
            if (!_curDataReward.IsAvaliable)
            {
                ReplaceOnCoins();
            }
        }

        /// <summary>
        /// Нормальная анимка превью бонуса
        /// </summary>
        private void AnimPreShow()
        {
            UpdateIcon();
            anim.SetTrigger("PreShow");
        }

        private void ReplaceOnCoins()
        {
            UpdateIcon(true);
        }

        #endregion

        public void OnChooseItem()
        {
            if (curStateItem == StateAdsReward.shooseReward)
            {
                isChoosed = true;
                onChooseItem?.Invoke(this);
            }
        }

        public void StartAnimHideReward()
        {
            anim.SetTrigger("Hide");
        }

        public void SetState(StateAdsReward val)
        {
            // Repeating the current state is ignored, so triggers and tweens are not fired twice.
            if (curStateItem == val)
                return;

            curStateItem = val;
            switch (curStateItem)
            {
                case StateAdsReward.preShowReward:
                    SetColorReward(Color.white);
                    SetColorBox(Color.white);
                    isChoosed = false;

                    // The second argument makes NGUI apply the Normal tint instantly, so the
                    // button does not keep a hover or pressed color while disabled.
                    btnGetReward.SetState(UIButtonColor.State.Normal, true);
                    btnGetReward.isEnabled = false;

                    StartAnimPreShowRewards();
                    break;

                case StateAdsReward.shooseReward:
                    btnGetReward.isEnabled = true;
                    NGUITools.MarkParentAsChanged(btnGetReward.gameObject);
                    break;

                case StateAdsReward.afterChooseReward:
                    btnGetReward.SetState(UIButtonColor.State.Normal, true);
                    btnGetReward.isEnabled = false;
                    // Only the box the player tapped has isChoosed set; every other box takes the
                    // dimmed, delayed path.
                    if (isChoosed)
                    {
                        OnShowRewardSelectedItem();
                    }
                    else
                    {
                        OnShowRewardAnotherItem();
                    }

                    break;

                case StateAdsReward.none:
                    // Returns the panels to normal sorting and clears all three open flags so the
                    // animator can leave the opened poses.
                    SendLayerToFront(false);
                    anim.SetBool("OpenOur", false);
                    anim.SetBool("OpenOurSuper", false);
                    anim.SetBool("OpenOther", false);
                    break;
            }
        }

        private void SendLayerToFront(bool val)
        {
            if (val)
            {
                coverPanelBox.sortingOrder = _layerCoverFront;
                rewardPanel.sortingOrder = _layerRewardFront;
            }
            else
            {
                coverPanelBox.sortingOrder = _layerCoverNormal;
                rewardPanel.sortingOrder = _layerRewardNormal;
            }
        }

        /// <summary>
        /// With replaceOnCoins and costInCoins 50 the label reads "+50" under the coin icon;
        /// otherwise a super prize is scaled to 1.4, and a temporary reward shows its timer text
        /// instead of a count.
        /// </summary>
        private void UpdateIcon(bool replaceOnCoins = false)
        {
            if (replaceOnCoins)
            {
                iconReward.spriteName = RewardApplyController.Instance.GetNameIconForReward(TypeReward.Coins);
                numberReward.text = "+" + _curDataReward.costInCoins;
            }
            else
            {
                iconReward.spriteName = RewardApplyController.Instance.GetNameIconForReward(_curDataReward.type);
                if (_curDataReward.type == TypeReward.SuperPrize)
                {
                    iconReward.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
                }
                else
                    iconReward.transform.localScale = Vector3.one;

                if (_curDataReward.IsTemporary)
                    numberReward.text = "+" + TimeManager.GetStringTimer(_curDataReward.Timer.TotalSeconds, 2);
                else
                    numberReward.text = "+" + _curDataReward.number;
            }
        }

        private void OnShowRewardSelectedItem()
        {
            SendLayerToFront(true);

            // Super rewards get a distinct sound and the OpenOurSuper animation flag instead of
            // OpenOur.
            if (RewardsAdsController.IsSuperReward(DataReward))
            {
                AudioManager.Instance.PlayEffect(AudioManager.ClipType.LotteryOpenSuperPrize);
                anim.SetBool("OpenOurSuper", true);
            }
            else
            {
                AudioManager.Instance.PlayEffect(AudioManager.ClipType.LotteryOpenPrize);
                anim.SetBool("OpenOur", true);
            }

        }

        private void OnShowRewardAnotherItem()
        {
            // Other boxes fade: reward widgets go to 0.9 grey at once, box sprites tween to 0.5
            // grey over one second, and the box opens after four seconds.
            SetColorReward(new Color(0.9f, 0.9f, 0.9f));
            SetColorBoxAnim(new Color(0.5f, 0.5f, 0.5f), 1f);
            Invoke("OpenOtherBox", 4f);
        }

        private void SetColorBoxAnim(Color needColor, float time)
        {
            // The getter and setter work on the field, so the tween changes animColorBox and
            // OnUpdate pushes it to the sprites.
            DOTween.To(() => animColorBox, x => animColorBox = x, needColor, time).OnUpdate(() =>
            {
                SetColorBox(animColorBox);
            }).SetTarget(animColorBox);
        }

        private void SetColorReward(Color clr)
        {
            for (int i = 0; i < widgetsReward.Length; i++)
            {
                widgetsReward[i].color = clr;
            }
        }

        private void SetColorBox(Color clr)
        {
            // Only sprBox is null-checked here; SetColorReward loops widgetsReward without a
            // check.
            if (sprBox == null)
                return;

            for (int i = 0; i < sprBox.Length; i++)
            {
                sprBox[i].color = clr;
            }
        }

        /// <summary>
        /// Called through Invoke by its string name, so renaming it breaks both Invoke and the
        /// CancelInvoke in OnDisable.
        /// </summary>
        private void OpenOtherBox()
        {
            anim.SetBool("OpenOther", true);
        }

        private IEnumerator AnimShowAnotherReward()
        {
            yield return new WaitForSeconds(1f);
            NGUITools.SetActive(iconReward.gameObject, true);
        }
    }
}
