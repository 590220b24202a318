/*
 * Runs one chain quest. It builds an objective through QuestFactory for each static objective
 * parameter and listens for each objective's completion. The chain state moves from Open to
 * Completed when no objective is left Open, then to Closed once ApplyReward passes the rewards to
 * the reward applier. Init restores chain and objective state from a saved ChainQuestState, and
 * StartProcessing only starts objectives that are still Open. Each completed objective causes an
 * EventTaskCompleteMessage carrying its ID to be posted, the objective to be detached, and the
 * whole chain to be rechecked.
 */
using System.Collections.Generic;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;
using QuestSystem.EventMessage.Analytics;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class ChainQuestController : IChainQuestController, IChainQuestInformer
    {
        private readonly BaseChainQuestStaticData _chainQuestStaticData;
        private readonly IQuestRewardApplier _questRewardApplier;

        private readonly ReactiveProperty<QuestStates> _chainState = new ReactiveProperty<QuestStates>();
        private readonly List<IQuestObjective> _objectives = new List<IQuestObjective>();
        /// <summary>
        /// Set by CheckObjectivesForCompletation and read right after that call, both inside it and
        /// in the completion handler.
        /// </summary>
        private bool _isAllObjectiveCompleted;
        private bool _enableLog;

        /// <summary>
        /// Private, so instances come only from Create. The chain starts Open and its objectives
        /// are built and hooked up here, but none of them receives messages until StartProcessing.
        /// </summary>
        private ChainQuestController(BaseChainQuestStaticData chainQuestStaticData,
            IQuestRewardApplier questRewardApplier)
        {
            _chainQuestStaticData = chainQuestStaticData;
            _chainState.Value = QuestStates.Open;
            _questRewardApplier = questRewardApplier;
            
            CreateObjectives();
        }

        public string ChainDescription => _chainQuestStaticData.Description;
        public IReadOnlyReactiveProperty<QuestStates> ChainState => _chainState;

        /// <summary>
        /// Returns a new list on each read, so adding to it or removing from it leaves the chain's
        /// own objectives unchanged.
        /// </summary>
        public List<IQuestObjectiveInformer> Objectives => GetQuestObjectiveInformer();
        public List<QuestReward> Rewards => _chainQuestStaticData.QuestRewards;

        public bool IsReadyToApplyQuestReward => _chainState.Value == QuestStates.Completed;

        public ChainQuestState GetState()
        {
            var questObjectiveStates = GetObjectiveStates();

            var chainState = new ChainQuestState
            {
                ObjectiveStates = questObjectiveStates,
                ChainState = _chainState.Value,
                ID = _chainQuestStaticData.ID
            };
            return chainState;
        }

        /// <summary>
        /// Saved objective entries whose ID matches no current objective are skipped by the null
        /// check. The recheck afterwards stops and detaches objectives that are no longer Open. It
        /// may also set the chain to Completed, but never when the restored chain is Closed.
        /// </summary>
        public void Init(ChainQuestState chainQuestState)
        {
            _chainState.Value = chainQuestState.ChainState;

            foreach (var questObjectiveState in chainQuestState.ObjectiveStates)
            {
                var iObjective = GetObjectiveByID(questObjectiveState.ID);
                iObjective?.InitProgress(questObjectiveState);
            }

            CheckObjectivesForCompletation();
        }

        public void StartProcessing()
        {
            StartObjectiveProcessing();
        }
            
        public void StopProcessing()
        {
            StopObjectiveProcessing();
        }

        /// <summary>
        /// Only a Completed chain pays out, so calling this again once the state is Closed does
        /// nothing. The rewards are applied before the state changes, so if the applier throws, the
        /// chain stays Completed.
        /// </summary>
        public void ApplyReward()
        {
            if (_chainState.Value != QuestStates.Completed)
                return;
            
            _questRewardApplier.ApplyReward(_chainQuestStaticData.QuestRewards);
            _chainState.Value = QuestStates.Closed;
        }

        /// <summary>
        /// The objective state strings are joined one after another with no separator.
        /// </summary>
        public override string ToString()
        {
            var stateInfo = GetObjectiveStates();
            var objectiveInfo = string.Empty;
            foreach (var currentQuestState in stateInfo)
            {
                objectiveInfo += currentQuestState.ToString();
            }

            var info = $"[{GetType().Name}] Chain state info: {objectiveInfo}";
            return info;
        }

        /// <summary>
        /// Order matters here. The task message goes out first. Then this objective is detached and
        /// stopped so it gets no further messages. Only after that is the whole chain rechecked,
        /// and the flag that recheck sets decides whether the chain becomes Completed.
        /// </summary>
        private void OnQuestObjectiveCompletedHandler(IQuestObjective questObjective)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] OnQuestObjectiveCompletedHandler - OK, objective: {1}, state: {2}", GetType().Name, questObjective.Name, questObjective.CurrentState);
            }

            // This chain is the sender, and the message carries the completed objective's ID.
            EventNotificationSystem.EventNotificationSystem.Global.Post(this,
                new EventTaskCompleteMessage(questObjective.ID));

            UnsubscribeForObjective(questObjective);
            questObjective.StopProcessing();

            CheckObjectivesForCompletation();

            if (_isAllObjectiveCompleted)
            {
                _chainState.Value = QuestStates.Completed;
            }
        }

        /// <summary>
        /// Any objective still Open clears the flag. Every other objective is stopped and detached
        /// here, which also covers objectives restored as Completed or Closed by Init. With no
        /// objectives at all, the flag stays true and the chain becomes Completed at once unless it
        /// is Closed.
        /// </summary>
        private void CheckObjectivesForCompletation()
        {
            _isAllObjectiveCompleted = true;

            foreach (var objective in _objectives)
            {
                if (objective.CurrentState.Value == QuestStates.Open)
                {
                    _isAllObjectiveCompleted = false;
                }
                else
                {
                    objective.StopProcessing();
                    UnsubscribeForObjective(objective);
                }
            }

            if (_isAllObjectiveCompleted && _chainState.Value != QuestStates.Closed)
            {
                _chainState.Value = QuestStates.Completed;
            }
        }

        /// <summary>
        /// Each objective is subscribed as it is created. StartObjectiveProcessing later removes
        /// and re-adds that handler, which still leaves exactly one subscription because removing a
        /// handler that is not attached to a C# event does nothing.
        /// </summary>
        private void CreateObjectives()
        {
            var objectivesParams = _chainQuestStaticData.Objectives;

            foreach (var objectiveParams in objectivesParams)
            {
                var objective = QuestFactory.QuestObjectives.Create(objectiveParams);
                SubscribeForObjective(objective);
                _objectives.Add(objective);
            }
        }

        private List<IQuestObjectiveInformer> GetQuestObjectiveInformer()
        {
            var informerList = new List<IQuestObjectiveInformer>();

            foreach (var objective in _objectives)
            {
                informerList.Add(objective);
            }

            return informerList;
        }

        /// <summary>
        /// Objectives that are not Open are skipped, so a restored, finished objective is never
        /// restarted. Unsubscribing before subscribing keeps a single handler even if
        /// StartProcessing runs again after an earlier start.
        /// </summary>
        private void StartObjectiveProcessing()
        {
            foreach (var objective in _objectives)
            {
                if (objective.CurrentState.Value != QuestStates.Open)
                {
                    continue;
                }
                    
                if (_enableLog)
                {
                    Debug.LogFormat("[{0}] StartObjectiveProcessing: {1}, Target: {2}", GetType().Name,
                        objective.Name, objective.Target);
                }

                UnsubscribeForObjective(objective);
                SubscribeForObjective(objective);
                objective.StartProcessing();
            }
        }
            
        /// <summary>
        /// Unsubscribes from completion events as well; StartProcessing subscribes Open objectives
        /// again.
        /// </summary>
        private void StopObjectiveProcessing()
        {
            foreach (var objective in _objectives)
            {
                objective.StopProcessing();
                UnsubscribeForObjective(objective);
            }
        }

        private List<QuestObjectiveState> GetObjectiveStates()
        {
            var questObjectivesStates = new List<QuestObjectiveState>();

            foreach (var objective in _objectives)
            {
                var state = objective.GetState();
                questObjectivesStates.Add(state);
            }

            return questObjectivesStates;
        }

        /// <summary>
        /// Returns the first objective with a matching ID, or null when none matches.
        /// </summary>
        private IQuestObjective GetObjectiveByID(int id)
        {
            var iObjective = _objectives.Find((objective) => objective.ID == id);
            return iObjective;
        }

        private void SubscribeForObjective(IQuestObjective questObjective)
        {
            questObjective.OnQuestObjectiveCompletedEvent += OnQuestObjectiveCompletedHandler;
        }

        private void UnsubscribeForObjective(IQuestObjective questObjective)
        {
            questObjective.OnQuestObjectiveCompletedEvent -= OnQuestObjectiveCompletedHandler;
        }

        /// <summary>
        /// The factory entry point, because the constructor is private.
        /// </summary>
        public static IChainQuestController Create(BaseChainQuestStaticData chainQuestStaticData,
            IQuestRewardApplier questRewardApplier)
        {
            return new ChainQuestController(chainQuestStaticData, questRewardApplier);
        }
    }
}
