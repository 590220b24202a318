/*
 * Runs the end-of-round reward window. Stars earned in the round decide how many collection
 * rewards can be claimed for free. Stars left over for ads are shown unlocked, and the rest stay
 * locked. The window listens on the caller's events manager for new award data, for ad unlock
 * animations and for UI blocking. It reports free claims, ad claims and close requests back
 * through the same manager. While a free reward is left, the window cannot be closed and clicks
 * give that reward. Once none is left, the close and ads buttons appear instead.
 */
using Assets.Scripts.View.Window;
using BubbleBirds5.Events;
using BubbleBirds5.Logger;
using System.Collections.Generic;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;
using CalveVel.Helpers;
using System;

namespace BubbleBirds5.Collections.Logic.Game
{
    public class EndRoundAwardView : BaseWindow<EndRoundAwardView.ViewParams>
    {
        public class ViewParams : DefaultWindowParam
        {
            public EndRoundAwardData AwardData;
            public EventsManager<RewardEndRoundEvents> EventsManager;
        }        

        /// <summary>
        /// The window can close only after every free reward is claimed.
        /// </summary>
        public bool IsCanClosed => !IsExistFreeReward;
        /// <summary>
        /// Example: with CountStars 3 and CurIndexItem 1, a free reward remains. At CurIndexItem 3,
        /// none does.
        /// </summary>
        private bool IsExistFreeReward => _awardData.CurIndexItem < _awardData.CountStars;

        [SerializeField]
        private UIButton _areaGetAward;
        [SerializeField]
        private UIButton _btnGetFreeAward;
        [SerializeField]
        private UIButton _btnGetAdsAward;
        [SerializeField]
        private UIButton _btnCloseView;

        [SerializeField]
        private List<CollectionRewardView> _rewards = new List<CollectionRewardView>();
        [SerializeField]
        private List<StarView> _stars = new List<StarView>();

        [SerializeField]
        private UnblockCollectionAnim _unblockAnim;
        [SerializeField]
        private GameObject _highlightAward;

        private EndRoundAwardData _awardData;
        private bool _isBlockUI;
        private CustomLogProvider _logger;        

        /// <summary>
        /// All three claim controls share one handler, which picks a free or ad claim from the
        /// current state.
        /// </summary>
        public override void OnInit()
        {
            _logger = CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.Logger;

            _areaGetAward.onClick.Add(new EventDelegate(OnGetReward));
            _btnGetFreeAward.onClick.Add(new EventDelegate(OnGetReward));
            _btnGetAdsAward.onClick.Add(new EventDelegate(OnGetReward));
            _btnCloseView.onClick.Add(new EventDelegate(HideView));
            base.OnInit();
        }

        protected override void OnPreShowWindow(ViewParams data)
        {
            base.OnPreShowWindow(data);
            _awardData = data.AwardData;
            UpdateView();
            // These listeners are removed in OnBeforeHide, so each show must be paired with a hide
            // to avoid duplicate handlers.
            data.EventsManager.AddListener<ChangeStateCollectionRewards>(OnChangeAwardData);
            data.EventsManager.AddListener<StartAnimUnlockByAds>(OnStartAnimUnlockByAds);
            data.EventsManager.AddListener<BlockUI>(OnChangeBlockUI);
        }

        protected override void OnBeforeHide()
        {
            Parameters.EventsManager.RemoveListener<ChangeStateCollectionRewards>(OnChangeAwardData);
            Parameters.EventsManager.RemoveListener<StartAnimUnlockByAds>(OnStartAnimUnlockByAds);
            Parameters.EventsManager.RemoveListener<BlockUI>(OnChangeBlockUI);

            base.OnBeforeHide();
        }

        private void OnChangeAwardData(ChangeStateCollectionRewards date)
        {
            _awardData = date.AwardData;
            UpdateView();
        }

        private void UpdateView()
        {            
            UpdateStars();
            UpdateCollectionsReward();
            UpdateButtonsState();
        }

        /// <summary>
        /// The highlight is hidden first and shown again only if CurIndexItem matches a slot, so an
        /// index past the list leaves nothing highlighted. The loop stops at the shorter of the
        /// view list and the data list.
        /// </summary>
        private void UpdateCollectionsReward()
        {
            _highlightAward.SetActive(false);
            for (int i = 0; i < _rewards.Count && i < _awardData.Rewards.Count; i++)
            {
                var collectionView = _rewards[i];
                var awardData = _awardData.Rewards[i];
                bool isHighlight = _awardData.CurIndexItem == i;
                if (isHighlight)
                {
                    _highlightAward.transform.position = collectionView.transform.position;
                    _highlightAward.SetActive(isHighlight);
                }

                collectionView.UpdateState(awardData);
            }
        }

        /// <summary>
        /// Example with 5 stars, CountStars 2 and CountAdsReward 1: stars 0 and 1 are open, star 2
        /// is unblocked, and stars 3 and 4 are closed.
        /// </summary>
        private void UpdateStars()
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                var starView = _stars[i];

                var starState = StarView.StarState.close;
                if (i < _awardData.CountStars)
                {
                    starState = StarView.StarState.open;
                }                    
                else if (i < _awardData.CountStars + _awardData.CountAdsReward)
                {
                    starState = StarView.StarState.unblock;
                }
                else
                {
                    starState = StarView.StarState.close;
                }

                starView.SetLockState(starState);
            }
        }

        private void UpdateButtonsState()
        {
            _btnGetFreeAward.gameObject.SetActive(IsExistFreeReward);
            _btnCloseView.gameObject.SetActive(!IsExistFreeReward);
            _btnGetAdsAward.gameObject.SetActive(!IsExistFreeReward);
        }

        /// <summary>
        /// An out-of-range star index falls back to star 0. The chain runs in this order: the fly
        /// animation reaches the star, then the current reward slot opens, then e.OnComplete runs.
        /// </summary>
        private void OnStartAnimUnlockByAds(StartAnimUnlockByAds e)
        {
            _btnGetAdsAward.gameObject.SetActive(true);
            int indexStar = e.IndexStar >= _stars.Count ? 0 : e.IndexStar;
            _unblockAnim.PlayAnim(_stars[indexStar], () => {
                AnimOpenCollection(e.OnComplete);
            });
        }

        private void AnimOpenCollection(Action onComplete)
        {
            // If no slot exists at the current index, the animation is skipped but the callback
            // still runs, so the caller's flow keeps going.
            if (_awardData.CurIndexItem < _rewards.Count)
            {
                // All buttons are hidden while the slot opens. They come back only through
                // UpdateView.
                _btnGetFreeAward.gameObject.SetActive(false);
                _btnCloseView.gameObject.SetActive(false);
                _btnGetAdsAward.gameObject.SetActive(false);
                _rewards[_awardData.CurIndexItem].AnimOpenCollection(onComplete);
            }
            else
            {
                CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.Logger.LogError(this, "Error OnGetReward! CurIndexItem >= _rewards.Count");
                if (onComplete != null) onComplete.Invoke();
            }            
        }

        private void OnGetReward()
        {
            if (_isBlockUI) return;

            GiveAward();
        }

        /// <summary>
        /// Blocks the UI before acting. Nothing in this class unblocks it except a BlockUI event,
        /// so the receiver of GetFreeReward or GetAdsReward is expected to send one. A free claim
        /// reports only after the open animation. An ad claim reports at once.
        /// </summary>
        private void GiveAward()
        {
            _logger.LogFormat(this, "GiveAward isFree: {0}", IsExistFreeReward);            
            SetBlockUI(true);

            if (IsExistFreeReward)
            {
                AnimOpenCollection(GetFreeAward);
            }  
            else
            {
                GetAdsAward();
            }
        }

        private void GetFreeAward()
        {
            Parameters.EventsManager.Report(this, new GetFreeReward());
        }

        private void GetAdsAward()
        {
            Parameters.EventsManager.Report(this, new GetAdsReward());
        }

        /// <summary>
        /// Blocked or not, the window does not hide itself; it only reports CloseView.
        /// </summary>
        private void HideView()
        {
            if (_isBlockUI) return;
            
            _logger.LogFormat(this, "HideView");
            Parameters.EventsManager.Report(this, new CloseView());
        }

        private void OnChangeBlockUI(BlockUI e)
        {
            SetBlockUI(e.IsBlock);
        }

        private void SetBlockUI(bool val)
        {            
            _isBlockUI = val;
            _areaGetAward.enabled = !val;
            _btnGetFreeAward.enabled = !val;
            _btnGetAdsAward.isEnabled = !val;
            _btnCloseView.enabled = !val;
            _logger.LogFormat(this, "SetBlockUI: {0}", val);
        }

        /// <summary>
        /// Back is ignored while the UI is blocked or a free reward remains, which matches
        /// IsCanClosed.
        /// </summary>
        public void OnBackButtonClicked()
        {
            if (_isBlockUI || IsExistFreeReward) return;

            _logger.LogFormat(this, "OnBackButtonClicked");
            HideView();
        }

        /// <summary>
        /// Editor context-menu action that plays the fly animation toward the third star with no
        /// callback.
        /// </summary>
        [ContextMenu("Test anim")]
        private void TestAnimFly()
        {
            _unblockAnim.PlayAnim(_stars[2], null);
        }
    }

    /// <summary>
    /// Shows one star in one of three looks: open shows the star, close shows the lock, and unblock
    /// shows neither.
    /// </summary>
    public class StarView : MonoBehaviour
    {
        public enum StarState
        {
            open,
            close,
            unblock
        }

        [SerializeField]
        private GameObject _star;
        [SerializeField]
        private GameObject _lock;

        public void SetLockState(StarState state)
        {
            switch (state)
            {
                case StarState.open:
                    _star.SetActive(true);
                    _lock.SetActive(false);
                    break;
                case StarState.close:
                    _star.SetActive(false);
                    _lock.SetActive(true);
                    break;
                case StarState.unblock:
                    _star.SetActive(false);
                    _lock.SetActive(false);
                    break;                
            }            
        }

        public class AnimData
        {            
            public Transform StartPointFly;
        }
    }
}
