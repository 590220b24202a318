/*
 * Draws a weighted random reward for the lucky box and pays it out when the window reports the
 * result. Initialization loads a data prefab once and then fires the stored completion callback.
 * GenerateReward refreshes the active template, recomputes the weight total, marks each reward's
 * availability and then rolls. The drawn reward is kept in _curGeneratedReward until a GetReward
 * event arrives. That event applies the reward, or its coin value if it is unavailable, restarts
 * the day and box timers, sets the watched flag in the profile and clears the stored reward.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_AdsReward;
using BubbleBirds5.RewardAds.Model;
using BubbleBirds5.Settings;
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.RewardAds.Controller
{
    public class RewardsAdsController : PermanentSingleton<RewardsAdsController>
    {
        #region Singleton
        private const string pathObject = "PrefabData/DataRewardAdsController";
        private DataRewardAdsManager dataManager;

        #endregion
        #region Fields
        /// <summary>
        /// Held until the data manager exists; EndInit invokes it once and then clears it.
        /// </summary>
        private static System.Action onCompleteInit;

        /// <summary>
        /// Sum of percentDrop over the current template. Weights are relative, so they need not add
        /// up to 100.
        /// </summary>
        private float _TotalPercent;

        private DataItemRewardAds _curGeneratedReward;

        #endregion

        #region PublicProperies
        public DataItemRewardAds CurReward
        {
            get { return _curGeneratedReward; }
        }

        /// <summary>
        /// Stored in the current profile rather than on the controller, and set to true after each
        /// reward is applied.
        /// </summary>
        public bool IsAlreadyShowAdsReward
        {
            get { return ProfileController.Instance.Current.VideoAdsReward.IsRewardVideoWatched; }
            set { ProfileController.Instance.Current.VideoAdsReward.IsRewardVideoWatched = value; }
        }

        public float TotalPercent
        {
            get { return _TotalPercent; }
        }

        /// <summary>
        /// Набор наград генерируемых в данный момент
        /// </summary>
        public List<DataItemRewardAds> AllRewardAds
        {
            get
            {
                return dataManager.CurrentRewardAds;
            }
        }
        #endregion


        #region Init
        public static void InitRewardsAds(Action onComplete)
        {
            // The callback is stored before the Instance check, so when Instance is null it is
            // kept but not invoked by this call.
            onCompleteInit = onComplete;

            if (Instance == null)
            {
                Debug.LogError("Error init RewardsAdsController");
                return;
            }

            Instance.CreateDataManager();
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Every listed type, including SuperPrize and the permanent kinds, returns true. Coins,
        /// Fire and any other type return false.
        /// </summary>
        public static bool IsSuperReward(DataItemRewardAds reward)
        {
            switch (reward.type)
            {
                case TypeReward.SuperPrize:
                    return true;
                case TypeReward.Bomb:
                case TypeReward.Rainbow:
                case TypeReward.PermanentAim:
                case TypeReward.PermanentBird:
                case TypeReward.PermanentLives:
                case TypeReward.PermanentNoAds:
                    return true;
                default: return false;

            }
        }
        #endregion


        #region Listeners
        private void OnEnable()
        {
            // GetReward is reported by AdsRewardWindow after the reveal animation; it is only
            // handled while this controller is enabled.
            GEvents.AddListener<GE_AdsReward.GetReward>(OnGetReward);
        }
        private void OnDisable()
        {
            GEvents.RemoveListener<GE_AdsReward.GetReward>(OnGetReward);
        }
        #endregion


        #region Logic
        /// <summary>
        /// The template is refreshed first, so the draw uses whichever parameter set is active now.
        /// TotalPercent is recomputed after the refresh.
        /// </summary>
        public DataItemRewardAds GenerateReward()
        {
            dataManager.RefreshTemplate();
            CalculateTotalPercent();
            CheckAvaliableAllRewards();
            // Weights 1, 3 and 6 give a total of 10. A roll of 2.5 passes the first entry at a
            // running sum of 1 and picks the second at 4. Unavailable rewards keep their weight,
            // so they can still be drawn; OnGetReward turns them into coins.
            float randPercent = UnityEngine.Random.Range(0, TotalPercent);
            float summPercent = 0;

            for (int i = 0; i < dataManager.CurrentRewardAds.Count; i++)
            {
                var reward = dataManager.CurrentRewardAds[i];

                summPercent += reward.percentDrop;
                if (summPercent > randPercent)
                {
                    _curGeneratedReward = reward;
                    return reward;
                }
            }

            // Reached when no running sum exceeds the roll, for example when the list is empty or
            // every weight is zero (total 0, roll 0, and 0 > 0 is false).
            Debug.LogError("Error generate reward : error probability");
            _curGeneratedReward = null;
            return null;
        }

        public void CheckAvaliableAllRewards()
        {
            for (int i = 0; i < dataManager.CurrentRewardAds.Count; i++)
            {
                var reward = dataManager.CurrentRewardAds[i];

                // Availability is recomputed on every draw, so a permanent bought since the last
                // draw is marked unavailable now.
                bool avaliable = CheckAvaliableMainReward(reward.type);
                reward.SetAvaliableReward(avaliable);
            }
        }

        private bool CheckAvaliableMainReward(TypeReward type)
        {
            switch (type)
            {
                case TypeReward.Coins:
                case TypeReward.Bomb:
                case TypeReward.Rainbow:
                case TypeReward.Fire:
                case TypeReward.SuperPrize:
                    return true;
                case TypeReward.PermanentAim:
                case TypeReward.PermanentBird:
                case TypeReward.PermanentLives:
                    // Permanent rewards stay available only while not yet purchased.
                    // PermanentNoAds falls to the default case and is never available.
                    return !PermanentController.Instance.IsPurchase(type);
                default:
                    return false;
            }
        }
        #endregion

        #region Callbacks
        private void OnGetReward(GE_AdsReward.GetReward data)
        {
            // A mismatch is only logged; the reward carried by the event is the one that gets
            // paid.
            if (_curGeneratedReward != data.reward)
            {
                Debug.LogError("Error ads reward: first reward != result reward");
            }

            // An unavailable reward is paid as coins: the type becomes Coins and the amount
            // becomes costInCoins. For example, an already owned permanent aim with costInCoins 50
            // pays 50 coins.
            var reward = data.reward.IsAvaliable ? data.reward.type : TypeReward.Coins;
            int Count = data.reward.IsAvaliable ? data.reward.number : data.reward.costInCoins;

            string descrip;

            if (data.reward.IsTemporary)
                descrip = String.Format(
                    GameplaySettings.AdsBoxReward.descriptionGetRewardTemporary,
                    RewardApplyController.GetNameReward(reward),
                    TimeManager.GetStringTimer(data.reward.Timer.TotalSeconds));
            else
                descrip = String.Format(
                    GameplaySettings.AdsBoxReward.descriptionGetReward,
                    Count,
                    RewardApplyController.GetNameReward(reward));

            InfoApplyReward info = new InfoApplyReward()
            {
                title = GameplaySettings.AdsBoxReward.titleGetReward,
                description = descrip,
                onCompleteApply = OnEndAnimApplyReward,
                orderShow = 90
            };
            // The timed overload is used only for available temporary rewards. Everything else,
            // including coin substitutes, goes through the count overload.
            if (data.reward.IsAvaliable && data.reward.IsTemporary)
            {
                RewardApplyController.Instance.ApplyReward(reward, data.reward.Timer, info);
            }
            else
                RewardApplyController.Instance.ApplyReward(reward, Count, info);

            // Runs after the reward is applied, whatever its type.
            CreateTimerNextDay();
            CreateTimerNextBox();
            IsAlreadyShowAdsReward = true;
            _curGeneratedReward = null;
        }

        private void OnEndAnimApplyReward()
        {

        }

        #endregion

        #region Timer
        private void CreateTimerNextDay()
        {
            TimerItems.Logic.TimerItemsController.Instance.RemoveTimerItem("TimeRemaingForSecondReward");
            // Removing first restarts the one-day timer from now instead of leaving an earlier one
            // running.
            TimerItems.Logic.TimerItemsController.Instance.AddTimerItem("TimeRemaingForSecondReward", System.TimeSpan.FromTicks(TimeSpan.TicksPerDay));
        }

        private void CreateTimerNextBox()
        {
            // Ten minutes (TicksPerMinute times 10). Unlike the day timer, it is added without
            // removing an existing key first.
            TimerItems.Logic.TimerItemsController.Instance.AddTimerItem("keyTimerBox", TimeSpan.FromTicks(TimeSpan.TicksPerMinute*10));
        }

        [ContextMenu("Reset timer")]
        private void TestResetTimer()
        {
            TimerItems.Logic.TimerItemsController.Instance.RemoveTimerItem("TimeRemaingForSecondReward");
        }
        #endregion

        #region Creation
        private void CreateDataManager()
        {
            if (dataManager == null)
            {
                // The prefab is loaded and instantiated only on the first init. Later inits reuse
                // the same manager, parented under this controller.
                var prefabData = Resources.Load(pathObject);
                var goDataAds = UnityEngine.GameObject.Instantiate(prefabData) as GameObject;
                dataManager = goDataAds.GetComponent<DataRewardAdsManager>();
                goDataAds.transform.SetParent(this.transform);
            }

            // Computed at init so TotalPercent has a value before the first GenerateReward, which
            // recomputes it anyway.
            CalculateTotalPercent();

            EndInit();
        }

        /// <summary>
        /// Sums the weights of the current template. GenerateReward relies on
        /// this as the upper bound of the roll.
        /// </summary>
        private void CalculateTotalPercent()
        {
            _TotalPercent = 0;
            foreach (var data in dataManager.CurrentRewardAds)
            {
                _TotalPercent += data.percentDrop;
            }
        }

        private void EndInit()
        {
            if (onCompleteInit != null)
            {
                onCompleteInit();
                onCompleteInit = null;
            }
        }
        #endregion

    }
}
