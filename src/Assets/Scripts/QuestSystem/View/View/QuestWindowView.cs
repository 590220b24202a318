/*
 * Shows one chain quest in a window: a localized description, the ruby reward count, a countdown
 * that refreshes every second, and a grid of objective items built from a prefab. Init fills the
 * labels, starts the timer and hands the chain's objectives to InitObjectives. The first call
 * creates an item view per objective; later calls refresh the existing views by objective ID and
 * add views for IDs not seen before. Clicks on an item are re-raised as ShowObjectiveInfoEvent,
 * and the close button raises OnCloseButtonClickEvent. ClearData unsubscribes from and destroys
 * every item, so the next Init builds them again; the timer subscriptions live in one
 * CompositeDisposable that is disposed only in OnDestroy.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UniRx;
using UnityEngine;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.View.Window;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestWindowView : BaseWindow<QuestWindowParam>
    {
        #region Constants

        private const string OBJECTIVE_PREFAB_PATH = "UI/Quest/QuestObjectivesItem";

        #endregion

        #region Events

        public event Action<IQuestObjectiveInformer> ShowObjectiveInfoEvent;
        public event Action OnCloseButtonClickEvent;

        #endregion

        #region Fields

        [SerializeField] private UILabel _questDescriptionLabel;
        [SerializeField] private UILabel _questRewardLabel;
        [SerializeField] private UILabel _questTimerLabel;
        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UIGrid _grid;
        [SerializeField] private GameObject _objectiveItemViewPrefab;

        /// <summary>
        /// Source of TimeLeft for the countdown, while the chain informer supplies the description,
        /// objectives and rewards.
        /// </summary>
        private IParentalQuestInformer _questInformer;
        private IChainQuestInformer _chainQuestInformer;

        /// <summary>
        /// Holds every timer subscription made by InitQuestTimer, so they stop together when
        /// OnDestroy disposes it.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private bool _enableLog = false;

        private readonly List<QuestObjectiveItemView> _objectives = new List<QuestObjectiveItemView>();
        /// <summary>
        /// Chooses between creating and refreshing in InitObjectives; set by CreateObjectiveItems
        /// and reset by ClearData.
        /// </summary>
        private bool _objectiveItemWasCreated = false;

        #endregion

        #region Init

        /// <summary>
        /// Both informers are read right away, so they must be non-null; the chain informer's
        /// Objectives list feeds the item views.
        /// </summary>
        public void Init(IChainQuestInformer chainQuestInformer, IParentalQuestInformer questInformer)
        {
            _chainQuestInformer = chainQuestInformer;
            _questInformer = questInformer;

            InitQuestTimer();
            InitDescription();
            InitObjectives(_chainQuestInformer.Objectives);
            InitRewardCount();
        }

        /// <summary>
        /// Unsubscribing runs before ClearObjectives because the unsubscribe loop walks
        /// _objectives, which ClearObjectives empties.
        /// </summary>
        public void ClearData()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] ClearData - OK", GetType().Name);
            }

            _objectiveItemWasCreated = false;
            Unsubscribe();
            ClearObjectives();
        }

        /// <summary>
        /// Only hides the views; they stay in _objectives, and UpdateObjectivesData shows the ones
        /// whose IDs come back.
        /// </summary>
        public void HideObjectives()
        {
            foreach (var objective in _objectives)
            {
                objective.Hide();
            }
        }

        #endregion

        #region Window Init

        public override void OnInit()
        {
            WindowType = WindowType.QuestWindow;
        }

        #endregion

        #region MonoBehaviour

        private void Start()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Start - OK", GetType().Name);
            }

            // Clearing first makes RaiseOnCloseButtonClickEvent the only handler on the button.
            _closeButton.onClick.Clear();
            _closeButton.onClick.Add(new EventDelegate(RaiseOnCloseButtonClickEvent));

            // Creating objective items needs this prefab, so when none is assigned in the
            // inspector it is loaded from Resources here.
            if (_objectiveItemViewPrefab == null)
            {
                LoadObjectiveViewPrefab();
            }
        }

        private void OnDestroy()
        {
            _closeButton.onClick.Clear();
            DisposeQuestTimer();
        }

        private void OnEnable()
        {
            // Lays out the grid's children again each time the window is enabled.
            _grid.Reposition();
        }
        
        #endregion

        #region Private

        private void InitDescription()
        {
            var description = I2.Loc.ScriptLocalization.Get(_chainQuestInformer.ChainDescription);
            _questDescriptionLabel.text = description;
        }

        private void InitObjectives(List<IQuestObjectiveInformer> objectives)
        {
            if (_objectiveItemWasCreated)
            {
                if (_enableLog)
                {
                    Debug.LogFormat("[{0}] InitObjectives - OK, UpdateObjectives", GetType().Name);
                }
                UpdateObjectivesData(objectives);
            }
            else
            {
                if (_enableLog)
                {
                    Debug.LogFormat("[{0}] InitObjectives - OK, CreateObjectives", GetType().Name);
                }
                CreateObjectiveItems(objectives);
            }
        }

        private void InitRewardCount()
        {
            // Find returns null when there is no Ruby reward. In that case the label is left empty.
            var questReward = _chainQuestInformer.Rewards.Find(reward => reward.Type == QuestRewardType.Ruby);
            _questRewardLabel.text = questReward != null ? questReward.Count.ToString() : string.Empty;
        }

        #region Quest Timer

        private void InitQuestTimer()
        {
            // The first tick comes after one second and then every second, so the timer label is
            // not written until that first tick.
            Observable
                .Timer(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1))
                .Subscribe(x =>
                {
                    UpdateTimer();
                }).AddTo(_compositeDisposable);
        }

        private void DisposeQuestTimer()
        {
            _compositeDisposable.Dispose();
        }

        #endregion
        
        private void CreateObjectiveItems(List<IQuestObjectiveInformer> objectives)
        {
            foreach (var questObjective in objectives)
            {
                var questObjectiveView = CreateObjectiveItemView(questObjective);
                _objectives.Add(questObjectiveView);
            }

            _objectiveItemWasCreated = true;
        }

        /// <summary>
        /// Each view found by ID is shown and re-initialised with the new data. Views whose
        /// objectives are absent from the list are left as they are, hidden if HideObjectives ran
        /// before. The grid is repositioned last because views may have been added or shown.
        /// </summary>
        private void UpdateObjectivesData(List<IQuestObjectiveInformer> objectives)
        {
            foreach (var objective in objectives)
            {
                var questObjectiveView = GetObjectiveItemViewByObjectiveID(objective.ID);

                if (questObjectiveView == null)
                {
                    questObjectiveView = CreateObjectiveItemView(objective);
                    _objectives.Add(questObjectiveView);
                }
                
                questObjectiveView.Show();
                questObjectiveView.Init(objective);
            }

            _grid.Reposition();
        }

        private QuestObjectiveItemView CreateObjectiveItemView(IQuestObjectiveInformer objective)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] CreateObjectiveItemView - OK", GetType().Name);
            }

            // The copy is parented to the grid's transform so that Reposition lays it out with the
            // other items.
            var view = Instantiate(_objectiveItemViewPrefab, _grid.transform);
            var questObjectiveItemView = view.GetComponent<QuestObjectiveItemView>();
            // The click handler is attached before Init; UnsubscribeFromQuestObjectiveItemView
            // removes it again during ClearData.
            SubscribeToQuestObjectiveItemView(questObjectiveItemView);
            questObjectiveItemView.Init(objective);
            return questObjectiveItemView;
        }

        private void LoadObjectiveViewPrefab()
        {
            _objectiveItemViewPrefab = Resources.Load(OBJECTIVE_PREFAB_PATH) as GameObject;
        }

        private void SubscribeToQuestObjectiveItemView(QuestObjectiveItemView questObjectiveItemView)
        {
            questObjectiveItemView.OnShowButtonClickEvent += OnShowObjectiveClickHandler;
        }

        private void UnsubscribeFromQuestObjectiveItemView(QuestObjectiveItemView questObjectiveItemView)
        {
            questObjectiveItemView.OnShowButtonClickEvent -= OnShowObjectiveClickHandler;
        }

        private void Unsubscribe()
        {
            foreach (var questObjectiveView in _objectives)
            {
                UnsubscribeFromQuestObjectiveItemView(questObjectiveView);
            }
        }

        private void OnShowObjectiveClickHandler(IQuestObjectiveInformer questObjectiveInformer)
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}]OnShowObjectiveClickHandler - objective : {1}",
                    GetType().Name, questObjectiveInformer.Name);
            }

            ShowObjectiveInfoEvent?.Invoke(questObjectiveInformer);
        }

        private void UpdateTimer()
        {
            // Days are folded into the hour field, so 1 day 2 h 5 min 9 s shows as "26:05:09";
            // more than 99 hours prints three hour digits.
            var time = _questInformer.TimeLeft;
            var hours = time.Days * 24 + time.Hours;
            var formatedTime = string.Format("{0:00}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);
            _questTimerLabel.text = formatedTime;
        }

        private QuestObjectiveItemView GetObjectiveItemViewByObjectiveID(int ID)
        {
            // Returns the first view whose informer ID equals the given ID, or null when no view
            // matches.
            var questObjectiveItemView = _objectives.Find(objective => objective.ObjectiveInformer.ID.Equals(ID));
            return questObjectiveItemView;
        }

        private void RaiseOnCloseButtonClickEvent()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] RaiseOnCloseButtonClickEvent - OK", GetType().Name);
            }

            OnCloseButtonClickEvent?.Invoke();
        }

        private void ClearObjectives()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] ClearObjectives - OK", GetType().Name);
            }

            // Destroy removes each item's GameObject at the end of the frame, while the list is
            // cleared at once, so the view no longer refers to the items.
            for (var i = 0; i < _objectives.Count; i++)
            {
                var objective = _objectives[i];
                Destroy(objective.gameObject);
            }

            _objectives.Clear();
        }
        
        #endregion
    }
}
