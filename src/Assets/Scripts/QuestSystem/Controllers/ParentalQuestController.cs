/*
 * Runs a timed parent quest made of chain quests, which it plays one after another in static-data
 * order. StartQuest stamps the start time, arms a UniRx timer and creates the first chain. Each
 * subscribed chain that reaches Closed makes the next one current, and when no chain is left the
 * quest completes with PassedAllQuests. If the timer fires first, every chain stops and the quest
 * completes with TimeIsUp. Init rebuilds the controllers from a saved ParentalQuestState, and
 * GetState produces that shape again for saving.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.QuestSystem.Interfaces;
using QuestSystem.EventMessage;
using QuestSystem.EventMessage.Analytics;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class ParentalQuestController : IParentalQuestController, IParentalQuestInformer
    {
        #region Event delegate

        /// <summary>
        /// Raised on completion with this controller; the global completion messages are posted
        /// only when this event has a subscriber.
        /// </summary>
        public event Action<IParentalQuestController> OnParentalQuestCompleted;

        #endregion

        /// <summary>
        /// Static data for the whole quest: its ordered chain list, total time in seconds and
        /// display texts.
        /// </summary>
        private BaseParentalQuestStaticData _parentalQuestStaticData;
        /// <summary>
        /// Static data of the chain last created or restored; GetNextChainStaticData looks up the
        /// entry after it, and null means no chain has started yet.
        /// </summary>
        private BaseChainQuestStaticData _currentChainStaticData;

        private readonly IQuestRewardApplier _questRewardApplier;
        /// <summary>
        /// Chain controllers in creation order; each new one is also set as CurrentChainQuest
        /// before being added.
        /// </summary>
        private readonly List<IChainQuestController> _chainQuests = new List<IChainQuestController>();
        /// <summary>
        /// Subscription of the running timer, also held by _compositeDisposable.
        /// </summary>
        private IDisposable _questTimerDisposable;

        private readonly ReactiveProperty<QuestStates> _parentalQuestStates = new ReactiveProperty<QuestStates>();
        private readonly ReactiveProperty<QuestCompleteReason> _completeReason = new ReactiveProperty<QuestCompleteReason>();
        /// <summary>
        /// Owns the timer subscription and is disposed once the quest completes.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private bool _enableLog;

        #region Constructor

        /// <summary>
        /// Private so instances come from Create; a new quest starts Open with reason None until
        /// Init or completion changes them.
        /// </summary>
        private ParentalQuestController(BaseParentalQuestStaticData parentalQuestStaticData, IQuestRewardApplier questRewardApplier)
        {
            _parentalQuestStaticData = parentalQuestStaticData;
            _questRewardApplier = questRewardApplier;
            ChangeParentalQuesState(QuestStates.Open);
            ChangeCompleteReason(QuestCompleteReason.None);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Start moment in DateTime ticks (100 ns units); GetTimeLeft measures the deadline from
        /// it.
        /// </summary>
        public long StartQuestTime { get; private set; }
        /// <summary>
        /// Recomputed on each read and negative once the deadline has passed.
        /// </summary>
        public TimeSpan TimeLeft => GetTimeLeft();
        public string Name => _parentalQuestStaticData.Name;
        public string Description => _parentalQuestStaticData.MainDescription;
        public string SpriteName => _parentalQuestStaticData.MainSprite;
        public string LoseSpriteName => _parentalQuestStaticData.LoseSprite;
        public List<string> LoseDescriptions => _parentalQuestStaticData.LoseTextList;
        public IReadOnlyReactiveProperty<QuestStates> ParentalQuestStates => _parentalQuestStates;
        public IReadOnlyReactiveProperty<QuestCompleteReason> CompleteReason => _completeReason;
        public List<IChainQuestController> ChainQuests => _chainQuests;
        public List<string> ChestRewardIdList => _parentalQuestStaticData.ChestRewardIDList;
        public IChainQuestController CurrentChainQuest { get; private set; }

        #endregion


        public static IParentalQuestController Create(BaseParentalQuestStaticData parentalQuestStaticData, IQuestRewardApplier questRewardApplier)
        {
            var instance = new ParentalQuestController(parentalQuestStaticData, questRewardApplier);
            return instance;
        }

        #region API

        /// <summary>
        /// Rebuilds the quest from a saved state rather than starting it fresh.
        /// </summary>
        public void Init(ParentalQuestState parentalQuestState)
        {
            if (_enableLog) Debug.Log("ParentalQuestController Init");

            StartQuestTime = parentalQuestState.StartQuestTimeTicks;
            _completeReason.Value = parentalQuestState.CompleteReason;
            ChangeParentalQuesState(parentalQuestState.State);

            // A quest saved as running may have expired since; CheckTimerForComplete then
            // completes it with TimeIsUp, which makes the next check return.
            if (_completeReason.Value == QuestCompleteReason.None) CheckTimerForComplete();

            if (_completeReason.Value != QuestCompleteReason.None) return;

            // Closed chains are rebuilt without subscription or processing so they cannot advance
            // the quest again. After the loop the last saved chain is current and
            // _currentChainStaticData points at it, so the next chain to start follows it.
            foreach (var chainState in parentalQuestState.ChainQuestStates)
            {
                var chainStaticData = GetChainStaticDataByChainID(chainState.ID);
                var needToSubscribe = chainState.ChainState != QuestStates.Closed;
                CreateChainQuestController(chainStaticData, needToSubscribe);
                CurrentChainQuest.Init(chainState);

                _currentChainStaticData = chainStaticData;
            }

            // Arms the timer for the remaining time; UpdateParentalState then reports Completed
            // only if every restored chain is Closed.
            StartQuestTimer();
            UpdateParentalState();
        }

        public void StartQuest()
        {
            if (_enableLog) Debug.Log("ParentalQuestController StartQuest");

            // Local time, matching the DateTime.Now that GetTimeLeft subtracts.
            StartQuestTime = DateTime.Now.Ticks;
            StartQuestTimer();
            // _currentChainStaticData is still null on a fresh quest, so this starts the first
            // chain.
            StartQuestProcess();
        }

        /// <summary>
        /// Snapshot for saving; Init takes the same shape back.
        /// </summary>
        public ParentalQuestState GetState()
        {
            var chanestQuestStates = GetChainQuestState();

            var state = new ParentalQuestState();
            state.ChainQuestStates = chanestQuestStates;
            state.State = _parentalQuestStates.Value;
            state.CompleteReason = _completeReason.Value;
            state.StartQuestTimeTicks = StartQuestTime;

            return state;
        }

        #endregion

        #region Private

        /// <summary>
        /// Only Closed moves the quest forward; other chain states are ignored.
        /// </summary>
        private void OnChainQuestStateChangeHandler(QuestStates state)
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnChainQuestStateChangeHandler - state: {1}", GetType().Name, state);

            if (state == QuestStates.Closed)
            {
                CompleteCurrentChain();
            }
        }

        private void CreateChainQuestController(BaseChainQuestStaticData chainStaticData, bool needToSubscribe = true)
        {
            CurrentChainQuest = QuestFactory.Controllers.CreateChainQuest(chainStaticData, _questRewardApplier);

            // Restored closed chains skip this: they only hold saved state and must not start
            // processing or advance the quest.
            if (needToSubscribe)
            {
                CurrentChainQuest.ChainState.Subscribe(OnChainQuestStateChangeHandler);
                CurrentChainQuest.StartProcessing();
            }

            _chainQuests.Add(CurrentChainQuest);

            if (_enableLog) Debug.LogFormat("[{0}] Start Chain: {1}", GetType().Name, CurrentChainQuest);
            // Announces the current chain's ID globally, for restored chains as well as new ones.
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new SetCurrentEventQuestMessage(CurrentChainQuest.GetState().ID));
        }

        private void CompleteCurrentChain()
        {
            if (_enableLog) Debug.LogFormat("[{0}] CompleteCurrentChain: {1}", GetType().Name, CurrentChainQuest);
            StartQuestProcess();
        }

        /// <summary>
        /// Advances to the chain after _currentChainStaticData: with chains [A, B, C] and B current
        /// it creates C; with C current it finds none and completes the quest.
        /// </summary>
        private void StartQuestProcess()
        {
            _currentChainStaticData = GetNextChainStaticData(_currentChainStaticData);

            if (_currentChainStaticData == null)
            {
                CompleteParentalQuest();
                return;
            }

            CreateChainQuestController(_currentChainStaticData);
        }

        /// <summary>
        /// Shared by the timer path (byTime true) and the last-chain path; it stops the timer,
        /// disposes held subscriptions, sets Completed and records TimeIsUp or PassedAllQuests
        /// before notifying.
        /// </summary>
        private void CompleteParentalQuest(bool byTime = false)
        {
            StopQuestTimer();
            _compositeDisposable.Dispose();
            ChangeParentalQuesState(QuestStates.Completed);

            var reason = byTime ? QuestCompleteReason.TimeIsUp : QuestCompleteReason.PassedAllQuests;
            ChangeCompleteReason(reason);

            if (_enableLog)  Debug.LogFormat("[{0}] CompleteParentalQuest - OK, reason: {1}", GetType().Name, reason);
            RaiseParentalQuestCompleted();
        }

        private void RaiseParentalQuestCompleted()
        {
            if (OnParentalQuestCompleted != null)
            {
                OnParentalQuestCompleted(this);
                // The message flag is true only when all chains were passed and false when time
                // ran out.
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new EventCompleteMessage(_completeReason.Value == QuestCompleteReason.PassedAllQuests));
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new CheckEventStateMessage());
            }
        }

        private List<ChainQuestState> GetChainQuestState()
        {
            var chainQuestsState = new List<ChainQuestState>();

            foreach (var item in _chainQuests)
            {
                var state = item.GetState();
                chainQuestsState.Add(state);
            }

            return chainQuestsState;
        }

        private void ChangeParentalQuesState(QuestStates state)
        {
            _parentalQuestStates.Value = state;
        }

        /// <summary>
        /// Sets Open first, then returns on the first chain not Closed; only when no such chain
        /// exists, an empty list included, does the state become Completed.
        /// </summary>
        private void UpdateParentalState()
        {
            ChangeParentalQuesState(QuestStates.Open);

            foreach (var chainController in _chainQuests)
            {
                if (chainController.ChainState.Value != QuestStates.Closed)
                {
                    return;
                }
            }

            ChangeParentalQuesState(QuestStates.Completed);
        }

        /// <summary>
        /// Walks the chains in order and returns the entry after the current one, matched by
        /// reference; null when that entry is last or absent.
        /// </summary>
        private BaseChainQuestStaticData GetNextChainStaticData(BaseChainQuestStaticData currentChainQuestStaticData)
        {
            var chainsStaticData = _parentalQuestStaticData.QuestChains;

            // For first init
            if (currentChainQuestStaticData == null) return chainsStaticData[0];

            BaseChainQuestStaticData result = null;
            var findCurrent = false;

            foreach (var chainStaticData in chainsStaticData)
            {
                if (findCurrent)
                {
                    result = chainStaticData;
                    break;
                }

                if (chainStaticData == _currentChainStaticData)
                {
                    findCurrent = true;
                }
            }

            return result;
        }

        private BaseChainQuestStaticData GetChainStaticDataByChainID(int id)
        {
            var chainsStaticData = _parentalQuestStaticData.QuestChains;
            // List.Find yields null when no chain has this ID.
            var result = chainsStaticData.Find(staticData => staticData.ID == id);
            return result;
        }

        private void ChangeCompleteReason(QuestCompleteReason completeReason)
        {
            _completeReason.Value = completeReason;
        }

        /// <summary>
        /// Strictly negative time left completes the quest; exactly zero does not.
        /// </summary>
        private void CheckTimerForComplete()
        {
            var t = GetTimeLeft();
            var isComplete = t.Ticks < 0;

            if (isComplete)
            {
                CompleteParentalQuest(byTime: true);
            }

        }

        #endregion

        #region Timer

        private void StopQuestTimer()
        {
            if (_questTimerDisposable != null)
            {
                _questTimerDisposable.Dispose();
            }
        }

        /// <summary>
        /// Observable.Timer fires once after the remaining time, and the subscription goes into
        /// _compositeDisposable so completion disposes it.
        /// </summary>
        private void StartQuestTimer()
        {
            var questTime = GetTimeLeft();
            _questTimerDisposable = Observable.Timer(questTime).Subscribe(_ =>
            {
                QuestTimerCompleted();
            }).AddTo(_compositeDisposable);

            if (_enableLog) Debug.LogFormat("[{0}] StartQuestTimer: {1} time left, in ticks: {2}", GetType().Name, questTime, questTime.Ticks);
        }

        private TimeSpan GetTimeLeft()
        {
            // A QuestTestTime entry in PlayerPrefs overrides the start time; RestartTimer deletes
            // it before rearming, so the nested GetTimeLeft call does not come back here.
            if(PlayerPrefs.HasKey("QuestTestTime")) RestartTimer();

            // Deadline minus now: started at T with QuestTime 3600, after 1000 s this gives 2600
            // s, after 4000 s it gives -400 s.
            var questTime = TimeSpan.FromSeconds(_parentalQuestStaticData.QuestTime);
            var t1 = TimeSpan.FromTicks(StartQuestTime) + questTime;
            var t2 = t1 - TimeSpan.FromTicks(DateTime.Now.Ticks);
            return t2;
        }

        private void RestartTimer()
        {
            // The entry holds start time ticks as a decimal string.
            StartQuestTime = Int64.Parse(PlayerPrefs.GetString("QuestTestTime"));
            if (PlayerPrefs.HasKey("QuestTestTime")) PlayerPrefs.DeleteKey("QuestTestTime");
            StopQuestTimer();
            StartQuestTimer();
        }

        /// <summary>
        /// Stops processing of every chain, then clears the list, so GetState afterwards saves no
        /// chain states.
        /// </summary>
        private void QuestTimerCompleted()
        {
            if (_enableLog) Debug.LogFormat("[{0}] QuestTimerCompleted - OK", GetType().Name);

            StopAllQuestProcess();
            _chainQuests.Clear();
            CompleteParentalQuest(byTime: true);
        }

        private void StopAllQuestProcess()
        {
            foreach (var chainQuestController in ChainQuests)
            {
                chainQuestController.StopProcessing();
            }
        }

        #endregion
    }
}
