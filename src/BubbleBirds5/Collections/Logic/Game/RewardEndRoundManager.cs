/*
 * Runs the end-of-level collection reward window. It decides how many item rewards a finished
 * level earns, picks a random collection and item for each slot, and shows EndRoundAwardView with
 * a shared events manager. The view reports GetFreeReward, GetAdsReward and CloseView through that
 * manager, and this class reports BlockUI, ChangeStateCollectionRewards and StartAnimUnlockByAds
 * back. Rewards are granted one at a time in slot order through CurIndexItem, and
 * _isStartedGiveReward blocks another grant until the reward controller calls back. The stored
 * completion callback runs when no slot is left or when the view is closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using DG.Tweening;
using Analytics.DataProvider;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Logger;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.Events;
using CalveVel.Helpers.Singleton;
using CalveVel.Controller;
#pragma warning disable 436

namespace BubbleBirds5.Collections.Logic.Game
{
    /// <summary>
    /// Common base so one EventsManager instance carries every event of this window.
    /// </summary>
    public class RewardEndRoundEvents:EventBase { }

    public sealed class ChangeStateCollectionRewards : RewardEndRoundEvents
    {
        public EndRoundAwardData AwardData;
        public bool NeedAnim;
    }
    public sealed class StartAnimUnlockByAds : RewardEndRoundEvents
    {
        /// <summary>
        /// Set from CurIndexItem when an ad succeeds; the listener must invoke OnComplete after its
        /// animation, since that is what triggers the ad grant.
        /// </summary>
        public int IndexStar;
        public Action OnComplete;
    }
    public sealed class GetFreeReward : RewardEndRoundEvents { }
    public sealed class GetAdsReward : RewardEndRoundEvents { }
    public sealed class CloseView : RewardEndRoundEvents { }
    /// <summary>
    /// Reported true when a grant starts and false when it completes or a video fails.
    /// </summary>
    public sealed class BlockUI : RewardEndRoundEvents { public bool IsBlock; }

    public sealed class CollectionAwardData
    {
        public bool IsSelected;
        public CollectionsType Collection;
        public CollectionItemType CollectionItem;
        /// <summary>
        /// close marks an earned slot, locked a slot past the earned count, and open a slot already
        /// granted.
        /// </summary>
        public CollectionItemState State;
    }
    public sealed class EndRoundAwardData
    {
        /// <summary>
        /// CountStars is the earned count, CurIndexItem the next slot to grant, CountAdsReward the
        /// number of grants paid by video.
        /// </summary>
        public int CountStars;
        public int CurIndexItem;
        public int CountAdsReward;
        public readonly List<CollectionAwardData> Rewards = new List<CollectionAwardData>();
    }

    public sealed class RewardEndRoundManager : IRewardEndRoundManager
    {
        #region Fields

        /// <summary>
        /// Caps earned rewards per level and also stops video grants once CurIndexItem reaches it.
        /// </summary>
        private const int MAX_COUNT_REWARD = 3;

        private readonly ICollectionsController _collectionsController;
        private readonly RewardApplyController _rewardApplyController;
        private readonly CustomLogProvider _logger;
        private readonly EventsManager<RewardEndRoundEvents> _eventsManager;
        /// <summary>
        /// Pool that GetRandomCollections draws from.
        /// </summary>
        private readonly List<CollectionsType> _avaliableCollections = new List<CollectionsType>
        {
            CollectionsType.fruit, CollectionsType.mechanics, CollectionsType.kitchen
        };
        private Action _onComplete;
        private EndRoundAwardData _awardData;

        #endregion Fields

        #region Funcs

        /// <summary>
        /// Listeners are registered once here; the same events manager is passed to every window
        /// this instance shows.
        /// </summary>
        public RewardEndRoundManager(ICollectionsController collectionsController, RewardApplyController rewardApplyController)
        {
            _collectionsController = collectionsController;
            _rewardApplyController = rewardApplyController;

            _logger = LoggerController.Instance.Logger;
            _eventsManager = new EventsManager<RewardEndRoundEvents>();
            _eventsManager.AddListener<GetFreeReward>(OnGetCollectionItem);
            _eventsManager.AddListener<CloseView>(OnCloseView);
            _eventsManager.AddListener<GetAdsReward>(OnGetRewardByAds);
        }
        #endregion

        #region Static methods

        /// <summary>
        /// Zero for a failed level, for a result that already had stars before, or once IsGiveAward
        /// is set. Example: success, Stars 3, CountNewStars 3, not yet awarded: 3 - 3 = 0, so the
        /// result is min(3, 3) = 3. With Stars 3 and CountNewStars 1 the difference is 2 and the
        /// result is 0.
        /// </summary>
        public static int GetAvailableRewardCount(LevelResultData resultData)
        {
            if (!resultData.Success)
            {
                return 0;
            }
            var isBestScoreStars = resultData.Stars - resultData.CountNewStars > 0;
            if (isBestScoreStars || resultData.IsGiveAward)
            {
                return 0;
            }
            return Mathf.Min(resultData.CountNewStars, MAX_COUNT_REWARD);
        }
        #endregion

        #region Interface implementaion

        /// <summary>
        /// True from the start of a grant until OnCompleteGetReward runs.
        /// </summary>
        private bool _isStartedGiveReward;
        private float _autoUnblockTimer = 5;
        /// <summary>
        /// With zero earned rewards the callback runs at once and no window opens. Setting
        /// IsGiveAward makes GetAvailableRewardCount return 0 for the same result later, so one
        /// result is rewarded once.
        /// </summary>
        public void TryGiveReward(LevelResultData resultData, Action onComplete)
        {
            var countAvaliableAwards = GetAvailableRewardCount(resultData);
            if (countAvaliableAwards == 0)
            {
                onComplete?.Invoke();
                return;
            }
            resultData.IsGiveAward = true;
            _onComplete = onComplete;

            _awardData = new EndRoundAwardData
            {
                CountStars = countAvaliableAwards
            };

            // The list can be longer than the earned count (see GetRandomCollections); the extra
            // entries become locked slots.
            var collectionTypes = GetRandomCollections(countAvaliableAwards);

            for (int i = 0; i < collectionTypes.Count; i++)
            {
                var type = collectionTypes[i];

                var collectionItemType = _collectionsController.GetRandomItemCollection(type, CollectionsGroup.levels);

                var award = new CollectionAwardData
                {
                    Collection = type,
                    CollectionItem = collectionItemType,
                    IsSelected = i == 0,
                    State = i >= resultData.CountNewStars ? CollectionItemState.locked : CollectionItemState.close
                };
                _awardData.Rewards.Add(award);
            }

            // The view gets the same _awardData object, so state changes made here are what it
            // reads when ChangeStateCollectionRewards arrives.
            var viewParam = new EndRoundAwardView.ViewParams {AwardData = _awardData,
                showOrder = 5, EventsManager = _eventsManager};
            CalveVel.Helpers.Singleton.Singleton<WindowController>.Instance.Show<EndRoundAwardView>(viewParam);
        }
        #endregion

        #region Callbacks

        private void OnGetCollectionItem(GetFreeReward data)
        {
            GiveReward();
        }

        /// <summary>
        /// Inside the slot range it returns the slot at CurIndexItem whatever its state; outside it
        /// falls back to the first close or locked slot, and null when all are open. Example: three
        /// slots granted leave CurIndexItem at 3, nothing is close or locked, so null ends the
        /// window.
        /// </summary>
        private CollectionAwardData GetNextAward()
        {
            var curIndex = _awardData.CurIndexItem;
            if (curIndex < 0 || curIndex >= _awardData.Rewards.Count)
            {
                return _awardData.Rewards.Find(x => x.State == CollectionItemState.close ||
                                                    x.State == CollectionItemState.locked);
            }
            else
            {
                return _awardData.Rewards[curIndex];
            }
        }

        /// <summary>
        /// Each reward is applied as one unit of the converted reward type; the analytics message
        /// tells free and video grants apart, and OnCompleteGetReward continues the chain.
        /// </summary>
        private void GiveReward(bool byAds = false)
        {
            if (_isStartedGiveReward)
            {
                return;
            }
            _isStartedGiveReward = true;
            _eventsManager.Report(this, new BlockUI {IsBlock = true});
            if (_awardData == null)
            {
                _logger.LogErrorFormat(this, "OnGetCollectionItem error! _awardData is null!");
            }

            if (byAds)
            {
                _awardData.CountAdsReward++;
            }

            var curAward = GetNextAward();
            if (curAward != null)
            {
                _logger.LogFormat(this,"GiveReward {0} - {1}", curAward.Collection, curAward.CollectionItem);
                _rewardApplyController.ApplyReward(
                    CollectionConverter.ToRewardType(curAward.CollectionItem), 1,
                    new InfoApplyReward
                    {
                        orderShow = -1,
                        showNameRewardsToTitle = true,
                        place = "levelEnd",
                        analyticMsg = byAds ? "watch_ad" : "free",
                        onCompleteApply = ()=> OnCompleteGetReward(curAward)
                    });
            }
            else
            {
                _logger.LogError(this,"GiveReward error! avaliable rewards no exist!");
            }
        }

        /// <summary>
        /// Runs when the reward controller reports the apply done: clears the guard, unblocks the
        /// UI, marks the slot open, advances the index, then selects the next slot or finishes.
        /// </summary>
        private void OnCompleteGetReward(CollectionAwardData collectionAward)
        {
            _logger.LogFormat(this, "OnCompleteGetReward {0} - {1}", collectionAward.Collection, collectionAward.CollectionItem);
            _isStartedGiveReward = false;
            _eventsManager.Report(this, new BlockUI {IsBlock = false});
            collectionAward.State = CollectionItemState.open;
            collectionAward.IsSelected = false;

            _awardData.CurIndexItem++;
            var nextAward = GetNextAward();

            if (nextAward == null)
            {
                OnCompleteGiveRewards();
            }
            else
            {
                nextAward.IsSelected = true;
                UpdateUI(_awardData, true);
            }
        }

        private void UpdateUI(EndRoundAwardData awardData, bool needAnim)
        {
            _eventsManager.Report(this, new ChangeStateCollectionRewards
            {
                AwardData = awardData,
                NeedAnim = needAnim
            });
        }

        private float _fakeValue;

        private float _valForTimer;
        private Tweener _timerTween;

        /// <summary>
        /// Ignored while a grant is in progress or once three slots have been granted. A successful
        /// video leads to the unlock animation, whose completion calls GiveReward(true).
        /// </summary>
        private void OnGetRewardByAds(GetAdsReward e)
        {
            if (_isStartedGiveReward || _awardData.CurIndexItem >= MAX_COUNT_REWARD)
            {
                return;
            }
            _fakeValue = 0;
            RewardVideoController.Instance.StartVideo(OnSuccessShowAds,
                OnFailVideoAds,
                "collections");
            _valForTimer = 0;
        }

        private void OnUnblockUI()
        {
            _eventsManager.Report(this, new BlockUI { IsBlock = false });
        }

        /// <summary>
        /// IndexStar is the slot the video pays for.
        /// </summary>
        private void OnSuccessShowAds()
        {
            //Анимация
            _eventsManager.Report(this, new StartAnimUnlockByAds
            {
                IndexStar = _awardData.CurIndexItem,
                OnComplete = OnCompleteAnimUnlock
            });
        }

        private void OnCompleteAnimUnlock()
        {
            GiveReward(true);
        }

        /// <summary>
        /// The UI is unblocked first; each known failure state shows its own message, and any other
        /// state only unblocks.
        /// </summary>
        private void OnFailVideoAds(RewardVideoController.AdState val)
        {
            _eventsManager.Report(this, new BlockUI {IsBlock = false});
            switch (val)
            {
                case RewardVideoController.AdState.noAds:
                case RewardVideoController.AdState.noInited:
                    MessageBox.Show(GameplaySettings.VideoReward.MsgAdsNoAvaliable,
                        MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok);
                    break;

                case RewardVideoController.AdState.adsFail:
                    MessageBox.Show(GameplaySettings.VideoReward.MsgFailAds, MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok);
                    break;

                case RewardVideoController.AdState.noInternet:
                    MessageBox.Show(GameplaySettings.VideoReward.FailInternetConnection, MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Info,
                        MessageBox.MessageBoxButtons.Ok);
                    break;
            }
        }

        /// <summary>
        /// Closing the view drops any slots not yet granted and runs the completion callback.
        /// </summary>
        private void OnCloseView(CloseView e)
        {
            OnCompleteGiveRewards();
        }

        /// <summary>
        /// Calls Hide on the WindowController before running the stored callback.
        /// </summary>
        private void OnCompleteGiveRewards()
        {
            CalveVel.Helpers.Singleton.Singleton<WindowController>.Instance.Hide();
            _onComplete?.Invoke();
        }

        /// <summary>
        /// Picks distinct collections from the pool for the reward slots.
        /// </summary>
        private List<CollectionsType> GetRandomCollections(int count)
        {
            var avaliableCollection = new List<CollectionsType>();
            var totalCount = _avaliableCollections.Count;
            // When the request covers the whole pool, a copy of the pool is returned after
            // Shuffle.
            if (totalCount <= count)
            {
                avaliableCollection.AddRange(_avaliableCollections);
                avaliableCollection.Shuffle();
                return avaliableCollection;
            }
            // Draws at least ten times, keeping each new collection, and keeps drawing until the
            // count is reached. So the result can exceed count: with three collections and count
            // 1, ten draws usually collect all three.
            for (var i = 10; i > 0 || avaliableCollection.Count < count; i--)
            {
                var randInt = UnityEngine.Random.Range(0, totalCount);
                var coll = _avaliableCollections[randInt];
                if (!avaliableCollection.Contains(coll))
                {
                    avaliableCollection.Add(coll);
                }
            }

            if (avaliableCollection.Count < count)
            {
                var randInt = UnityEngine.Random.Range(0, totalCount);
                var index = randInt;
                while (avaliableCollection.Count < count)
                {
                    var coll = _avaliableCollections[index];
                    if (!avaliableCollection.Contains(coll))
                    {
                        avaliableCollection.Add(coll);
                    }
                    index++;
                    if (index >= avaliableCollection.Count)
                    {
                        index = 0;
                    }
                }
            }
            return avaliableCollection;
        }

        #endregion
    }
}
