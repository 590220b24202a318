/*
 * Queues reward-display requests that arrive as ApplyRewardsUI events and plays them one reward at
 * a time through a single cloned UIApplyRewardItem. Incoming sequences are copied, sorted by
 * info.orderShow and taken from the front of the list. The first sequence registers with
 * ShowQueueController under "keyQueueApplyReward", and the queue's callback starts playback.
 * StartShowReward and EndShowReward alternate until the current sequence has no rewards left;
 * OnEndShowSequence then runs its callback and pulls the next sequence. When nothing is left,
 * IsShow turns false, which broadcasts UIStateApplyRewards and releases the queue slot, while a
 * loading view blocks new sequences from starting.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Rewards;
using BubbleBirds5.Logger;
using BubbleBirds5.Queue;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Challenges.Reward
{
    public class UIRewardApplyManager : MonoBehaviour
    {
        [SerializeField]
        private UIApplyRewardItem _refExampleFx;

        [SerializeField]
        private Transform _attachPoint;

        /// <summary>
        /// Clone of _refExampleFx created once under _attachPoint; every reward is played through
        /// this one instance.
        /// </summary>
        private UIApplyRewardItem _useApplyFx;

        /// <summary>
        /// Sequences still waiting, kept sorted so index 0 is always the next one to show.
        /// </summary>
        private List<ApplyRewardsUI> _allApplySequenceReward = new List<ApplyRewardsUI>();

        /// <summary>
        /// Sequence being shown now; while it is non-null, ShowNextSequenceReward starts nothing
        /// new.
        /// </summary>
        private ApplyRewardsUI _currApplySequenceReward;

        /// <summary>
        /// Single reward currently playing; EndShowReward clears it before the next one is taken.
        /// </summary>
        private BaseReward _curApplyReward;

        private bool _isShow;

        /// <summary>
        /// False while a loading view is shown; it only stops new sequences from being taken, and a
        /// reward already playing runs on.
        /// </summary>
        private bool _nextRewardShowEnabled = true;

        private bool _enableLog;

        private CustomLogProvider _logger;

        public bool IsShow
        {
            get
            {
                return _isShow;
            }
            private set
            {
                // Only a real change logs, reports UIStateApplyRewards and, on false, completes
                // the queue item, so repeated assignments do nothing.
                if (_isShow != value)
                {
                    _logger.LogFormat(this, "IsShow set to {0}", value);
                    _isShow = value;
                    UIStateApplyRewards uIStateApplyRewards = new UIStateApplyRewards();
                    uIStateApplyRewards.isShow = IsShow;
                    GEvents.Report(uIStateApplyRewards);
                    if (!_isShow)
                    {
                        // Frees the slot registered in ShowNextSequenceReward so other queued
                        // items can proceed.
                        PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueApplyReward");
                    }
                }
            }
        }

        private void Awake()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        private void OnEnable()
        {
            _logger.LogFormat(this, "OnEnable");
            CacheFXApplyReward();
            // These listeners are added here and removed in OnDisable, so a disabled manager
            // ignores reward and loading events.
            GEvents.AddListener<ApplyRewardsUI>(ShowReward);
            GEvents.AddListener<ChangeShowLoading>(OnShowViewLoading);
        }

        private void OnDisable()
        {
            _logger.LogFormat(this, "OnDisable");
            GEvents.RemoveListener<ApplyRewardsUI>(ShowReward);
            GEvents.RemoveListener<ChangeShowLoading>(OnShowViewLoading);
        }

        private void OnShowViewLoading(ChangeShowLoading data)
        {
            // Loading shown means pausing; once loading ends, any sequence that arrived during the
            // pause is started at once.
            _nextRewardShowEnabled = !data.isShow;
            _logger.LogFormat(this, "OnShowViewLoading, _nextRewardShowEnabled = {0}", _nextRewardShowEnabled);
            if (_nextRewardShowEnabled)
            {
                ShowNextSequenceReward();
            }
        }

        private void CacheFXApplyReward()
        {
            _logger.LogFormat(this, "CacheFXApplyReward");
            // The null check keeps repeated OnEnable calls from creating more clones; the clone is
            // reset to unit scale at the anchor and kept inactive until Play.
            if (_useApplyFx == null)
            {
                GameObject gameObject = UnityEngine.Object.Instantiate(_refExampleFx.gameObject, _attachPoint);
                _useApplyFx = gameObject.GetComponent<UIApplyRewardItem>();
                gameObject.transform.localScale = Vector3.one;
                gameObject.transform.localPosition = Vector3.zero;
                gameObject.SetActive(false);
            }
        }

        private void ShowReward(ApplyRewardsUI data)
        {
            _logger.LogFormat(this, "ShowReward({0})", data.rewards[0].AnalyticInfoReward);
            // Copies the list, because StartShowReward removes rewards from it and the sender's
            // own list must stay intact.
            data.rewards = new List<BaseReward>(data.rewards);
            _allApplySequenceReward.Add(data);
            // List.Sort is not stable, so sequences with equal orderShow are not guaranteed to
            // keep their arrival order.
            _allApplySequenceReward.Sort(SortSequence);
            ShowNextSequenceReward();
        }

        /// <summary>
        /// Orders sequences with null info first and the rest by ascending orderShow; for example,
        /// orderShow 2 and 0 sort as 0 then 2.
        /// </summary>
        private int SortSequence(ApplyRewardsUI a, ApplyRewardsUI b)
        {
            _logger.LogFormat(this, "SortSequence");
            if (a.info == null && b.info == null)
            {
                return 0;
            }
            if (a.info == null)
            {
                return -1;
            }
            if (b.info == null)
            {
                return 1;
            }
            return a.info.orderShow.CompareTo(b.info.orderShow);
        }

        private void ShowNextSequenceReward()
        {
            if (!_nextRewardShowEnabled)
            {
                _logger.LogFormat(this, "ShowNextSequenceReward; _nextRewardShowEnabled = false, RETURN!");
                return;
            }
            if (_allApplySequenceReward.Count > 0)
            {
                if (_currApplySequenceReward == null)
                {
                    _logger.LogFormat(this, "ShowNextSequenceReward; StartShowReward, set IsShow = true");
                    _logger.LogFormat(this, "<color=yellow>ShowNextSequenceReward; SET _currApplySequenceReward!</color>");
                    _currApplySequenceReward = _allApplySequenceReward[0];
                    _allApplySequenceReward.RemoveAt(0);
                    // IsShow can still be true from the previous sequence, whose info kept
                    // ClearOnInit false, so the held queue slot is reused and playback starts
                    // directly.
                    if (IsShow)
                    {
                        StartShowReward();
                        return;
                    }
                    IsShow = true;
                    // Queue priority is orderShow + 1, or 1 for a sequence without info; for
                    // example, orderShow 3 gives priority 4.
                    int queuePriority = ((_currApplySequenceReward.info == null) ? 1 : (_currApplySequenceReward.info.orderShow + 1));
                    PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueApplyReward", 
                        delegate
                        {
                            this.StartShowReward();
                        }, queuePriority);
                }
                else
                {
                    _logger.LogFormat(this, "ShowNextSequenceReward; _currApplySequenceReward = {0} ({1} rewards) IS NOT NULL", (_currApplySequenceReward.rewards.Count > 0) ? _currApplySequenceReward.rewards[0].AnalyticInfoReward : null, _currApplySequenceReward.rewards.Count);
                }
            }
            else
            {
                // IsShow is cleared only when no sequence is current or the current one has no
                // info or has ClearOnInit set; otherwise the queue slot stays held for the next
                // sequence.
                if (_currApplySequenceReward == null || _currApplySequenceReward.info == null || _currApplySequenceReward.info.ClearOnInit)
                {
                    IsShow = false;
                }
                _logger.LogFormat(this, "ShowNextSequenceReward; _allApplySequenceReward is empty, set IsShow = false");
            }
        }

        /// <summary>
        /// Runs once the current sequence has no rewards left: it invokes the sequence callback,
        /// clears the sequence, then tries to take the next one.
        /// </summary>
        private void OnEndShowSequence()
        {
            _logger.LogFormat(this, "OnEndShowSequence; _currApplySequenceReward = {0}", _currApplySequenceReward);
            if (_currApplySequenceReward != null)
            {
                if (_currApplySequenceReward.onEndUIApplyRewards != null)
                {
                    _currApplySequenceReward.onEndUIApplyRewards();
                }
                _logger.LogFormat(this, "<color=yellow>OnEndShowSequence; RESET _currApplySequenceReward!</color>");
                _currApplySequenceReward = null;
            }
            ShowNextSequenceReward();
        }

        private void StartShowReward()
        {
            _logger.LogFormat(this, "StartShowReward _nextRewardShowEnabled = {0}, _currApplySequenceReward = {1}, _allApplySequenceReward.Count = {2}", _nextRewardShowEnabled, _currApplySequenceReward, _allApplySequenceReward.Count);
            // An empty or missing sequence ends at once through OnEndShowSequence, so a sequence
            // with zero rewards still fires its callback.
            if (_currApplySequenceReward != null && _currApplySequenceReward.rewards.Count > 0)
            {
                if (_curApplyReward == null)
                {
                    _curApplyReward = _currApplySequenceReward.rewards[0];
                    // The reward is removed from the sequence before it plays, so the sequence
                    // count reaching zero marks the end of playback.
                    _currApplySequenceReward.rewards.RemoveAt(0);
                    _logger.LogFormat(this, "StartShowReward _curApplyReward = {0}", _curApplyReward.AnalyticInfoReward);
                    _useApplyFx.Play(_currApplySequenceReward, _curApplyReward, EndShowReward);
                }
                else
                {
                    _logger.LogFormat(this, "<color=red>StartShowReward; _curApplyReward = is null?? {0}</color>", _curApplyReward);
                    StartShowReward();
                }
            }
            else
            {
                OnEndShowSequence();
            }
        }

        /// <summary>
        /// Completion callback passed to Play; it clears the current reward so StartShowReward
        /// takes the next one.
        /// </summary>
        private void EndShowReward(BaseReward reward)
        {
            _logger.LogFormat(this, "EndShowReward; reward = {0}", reward.AnalyticInfoReward);
            _curApplyReward = null;
            StartShowReward();
        }

        /// <summary>
        /// Editor context-menu helper that sends a one-reward sample sequence through the same
        /// event path as real requests.
        /// </summary>
        [ContextMenu("Test")]
        private void Test()
        {
            List<BaseReward> list = new List<BaseReward>();
            list.Add(new BaseReward
            {
                type = TypeReward.Rubys,
                number = 5
            });
            ApplyRewardsUI applyRewardsUI = new ApplyRewardsUI();
            applyRewardsUI.rewards = list;
            applyRewardsUI.onEndUIApplyRewards = delegate
            {
                Debug.LogError("End show reward");
            };
            applyRewardsUI.title = "Uncaged! test";
            applyRewardsUI.description = "Test test test";
            GEvents.Report(applyRewardsUI);
        }
    }
}
