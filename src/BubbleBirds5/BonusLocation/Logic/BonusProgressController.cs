/*
 * Tracks the player's chest progress in the bonus location. Collected items and the current chest
 * index live in the profile, chest thresholds and rewards come from JSON settings loaded during
 * Initialize, and round results arrive through OnStartRound and OnEndRound. Counting resources for
 * each round is delegated to a BonusResourceController, which reports back through
 * OnSaveResources. GiveChestReward grants the current chest's rewards, advances the index and
 * reports UpdateChestProgress. _reward is only set in the settings callback, so members that read
 * it depend on Initialize having completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_BonusLocation;
using BubbleBirds5.Initializer;
using BubbleBirds5.Logger;
using Boomlagoon.JSON;
using UnityEngine;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Helpers;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Melteria.Logger.Logic.LogProvider;
using Analytics;

namespace BubbleBirds5.BonusLocation.Logic
{
    public sealed class BonusProgressController : IBonusProgressController, IInitializeItem, IBonusProgressInfo
    {
        private readonly IBonusLocationProfile _data;
        private readonly IBonusResourceController _resources;
        private readonly CustomLogProvider _logger;
        private readonly IBonusLevelController _levelProgress;

        private IBonusRewardController _reward;
        private EventsManager<GlobalBonuseLoactionEvent> _eventsManager;

        private Action _onComplete;

        private List<BonusProgress> _savedChestProgress = new List<BonusProgress>();

        public BonusProgressController(
            IBonusLocationProfile data,
            IBonusLevelController levelProgress,
            EventsManager<GlobalBonuseLoactionEvent> eventsManager)
        {
            _data = data;
            _levelProgress = levelProgress;
            _eventsManager = eventsManager;
            _resources = new BonusResourceController(data, OnSaveResources);
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public IBonusResourceController Resources
        {
            get { return _resources; }
        }

        public int CurrentChestNumber
        {
            // Clamped to the last chest index: with 3 chests and a stored value of 3, this returns
            // 2.
            get { return Math.Min(_data.NumberCurrentChest, CountChests - 1); }
            private set
            {
                var numberCurrentChest = value;
                if (_data.NumberCurrentChest != numberCurrentChest)
                {
                    _data.NumberCurrentChest = numberCurrentChest;
                }
            }
        }

        public bool IsRewardAvailable
        {
            get { return AvailableRewards != null && AvailableRewards.Count > 0; }
        }

        public List<BaseReward> AvailableRewards
        {
            get
            {
                // Each read recomputes rewards from the stored collected count and the raw,
                // unclamped chest index, so IsRewardAvailable and GiveChestReward each trigger a
                // fresh check.
                _reward.CheckForReward(_data.NumberCollectItems, _data.NumberCurrentChest);
                return _reward.AvailableRewards;
            }
        }

        public BonusProgress TotalProgress
        {
            // Uses the largest chest threshold both as the max and as the overall cap.
            get { return new BonusProgress(_data.NumberCollectItems, _reward.MaxResourceCount, _reward.MaxResourceCount); }
        }

        public int CountChests
        {
            get { return _reward.CountChests; }
        }

        public List<BonusProgress> SavedChestProgress
        {
            get
            {
                // Filled lazily: the first read with no snapshot takes one from the current
                // values.
                if (_savedChestProgress.Count == 0)
                {
                    SaveCurrentProgress();
                }
                return _savedChestProgress;
            }
        }

        public void Initialize(Action onComplete)
        {
            _onComplete = onComplete;
            _resources.Initialize();
            LoadSettings();
        }

        public void Destroy()
        {
            _resources.Dispose();
        }

        /// <summary>
        /// Returns progress within one chest's band, which runs from the previous chest's threshold
        /// to this chest's threshold. With thresholds 10, 25, 50 and 18 items collected, index 1
        /// gives currentMax 10, nextMax 25, current 8 and max 15. Index 0 uses 0 as its lower
        /// bound, because a negative index returns 0.
        /// </summary>
        public BonusProgress GetProgressByChest(int index)
        {
            var currentMax = _reward.GetResourceCountByChest(index - 1);
            var nextMax = _reward.GetResourceCountByChest(index);

            // Clamped at zero when fewer items have been collected than the previous threshold.
            var current = Math.Max(0, _data.NumberCollectItems - currentMax);
            var max = nextMax - currentMax;

            var result = new BonusProgress(current, max, nextMax);
            return result;
        }

        public void OnEndRound(bool isWin)
        {
            _logger.LogFormat(this, "OnEnd Bonuse Round {0} . IsWin: {1}", _levelProgress.CurrentLevel.LevelId, isWin);
            // A win marks the current level complete before the round's resource tally is banked.
            if (isWin)
            {
                _levelProgress.OnCompleteLevel();
            }
            _resources.OnEndRound(isWin);
        }


        public void OnStartRound()
        {
            _resources.OnStartRound();
        }

        public void GiveChestReward(Action onCompleteAnim)
        {
            if (IsRewardAvailable)
            {
                PermanentSingleton<RewardApplyController>.Instance.ApplyRewards(AvailableRewards, new InfoApplyReward
                {
                    orderShow = 5,
                    place = "BonusLocation.ChestReward",
                    onCompleteApply = onCompleteAnim
                });
                // The setter stores the clamped index plus one. With 3 chests the stored value
                // stops at 3, where GetChest returns null and no further rewards are found.
                CurrentChestNumber += 1;
                // The view listens for this event to refresh its progress display.
                _eventsManager.Report(this, new UpdateChestProgress());
            }
            else if (onCompleteAnim != null)
            {
                // With no reward, the callback still runs, so the caller's chain continues either
                // way.
                onCompleteAnim();
            }
        }

        public void SaveCurrentProgress()
        {
            // Rebuilds the snapshot for every chest from the current collected count;
            // ClearProgress does exactly this.
            _savedChestProgress.Clear();
            for (int i = 0; i < CountChests; i++)
            {
                _savedChestProgress.Add(GetProgressByChest(i));
            }
        }

        public void ClearProgress()
        {
            SaveCurrentProgress();
        }

        #region Settings

        private void LoadSettings()
        {
            // The result arrives in LoadSettingsCallback, which is what finally completes
            // Initialize.
            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsJson("BonusRewardSettings.json", LoadSettingsCallback, null);
        }

        private void LoadSettingsCallback(HttpResult httpResult)
        {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    var jObject = JSONObject.Parse(httpResult.ResponseString);
                    _reward = new BonusRewardController(jObject);
                }
                catch (Exception e)
                {
                    // A parse failure is only logged, and _reward keeps its previous value.
                    Debug.LogException(e);
                }
            }
            // Init completes whether or not the request and the parse succeeded.
            OnEndInit();
        }

        private void OnEndInit()
        {
            if (_onComplete != null)
            {
                _onComplete();
                // Cleared so that the init callback fires at most once.
                _onComplete = null;
            }
        }
        #endregion

        private void OnSaveResources()
        {
            // Logs an income balance event for bonus items with the current gold coin amount and
            // bonus energy. It runs after a won round banks its items.
            AnalyticEventLogger.LogCurrencyBalanceEvent(
                CurrencyBalanceEvent.CurrencyType.bonusItems, 
                CurrencyBalanceEvent.BalanceType.income, 
                CurrencyBalanceEvent.SourceType.level_complete, 
                (int)ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value,
                BonusLocationController.Instance.Energy.CurrentValue);
        }
    }
}
