/*
 * One row in a quest's objective list. Init binds the row to an objective informer and subscribes
 * to its progress and state streams. It then draws the sprite, the localized description with a
 * current/target counter, and either the completed or the incompleted marker. Progress changes
 * rebuild the description text, and state changes swap the markers. The show button, wired in
 * Start, reports the bound informer through OnShowButtonClickEvent, and OnDestroy disposes both
 * subscriptions.
 */
using Assets.Scripts.QuestSystem.Interfaces;
using I2.Loc;
using System;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestObjectiveItemView : MonoBehaviour
    {
        /// <summary>
        /// Description on the first line, progress on the second: description X, progress 3 and
        /// target 10 give X, a newline, then 3/10.
        /// </summary>
        private const string DESCRIPTION_FORMAT = "{0}\n{1}/{2}";

        [SerializeField]
        private UISprite _objectiveSprite;

        [SerializeField]
        private UILabel _objectiveDescription;

        [SerializeField]
        private UIButton _showButton;

        [SerializeField]
        private GameObject _incompletedObjectiveParent;

        [SerializeField]
        private GameObject _completedObjectiveParent;

        private IDisposable _updateStateDisposable;
        private IDisposable _currentProgressDisposable;

        public event Action<IQuestObjectiveInformer> OnShowButtonClickEvent;

        public IQuestObjectiveInformer ObjectiveInformer { get; private set; }

        public void Init(IQuestObjectiveInformer questObjectiveInformer)
        {
            // ObjectiveInformer must be set before subscribing, because the subscription handlers
            // read it.
            ObjectiveInformer = questObjectiveInformer;
            SubscribeToObjectiveUpdateData();

            InitObjectiveSprite(ObjectiveInformer.ObjectiveSprite);
            InitObjectiveDescription();
            UpdateObjectiveStatus();
        }

        public void Show()
        {
            SetObjectiveItemVisability(true);
        }

        public void Hide()
        {
            SetObjectiveItemVisability(false);
        }

        private void Start()
        {
            _showButton.onClick.Add(new EventDelegate(RaiseShowButtonClickEvent));
        }

        private void OnDestroy()
        {
            DisposeObjectiveUpdateData();
        }

        private void SetObjectiveItemVisability(bool visible)
        {
            gameObject.SetActive(visible);
        }

        private void InitObjectiveSprite(string spriteName)
        {
            _objectiveSprite.spriteName = spriteName;
        }

        private void InitObjectiveDescription()
        {
            var russianDescription = I2.Loc.ScriptLocalization.Get(ObjectiveInformer.Description);

            // Progress is read from the reactive value at call time, so this also serves as the
            // refresh for each progress change.
            var formatDescription = string.Format(DESCRIPTION_FORMAT, russianDescription, ObjectiveInformer.CurrentProgress.Value, ObjectiveInformer.Target);

            _objectiveDescription.text = formatDescription;
        }

        private void UpdateObjectiveStatus()
        {
            // Any state other than Open counts as completed.
            if (ObjectiveInformer.CurrentState.Value == QuestStates.Open)
            { 
                HideCompletedObjective();
                ShowIncompletedObjective();
            }
            else
            {
                HideIncompletedObjective();
                ShowCompletedObjective();
            }
        }

        private void SetIncompletedObjectiveVisability(bool visible)
        {
            // Both marker parents are optional; an unassigned one is skipped rather than throwing.
            if (_incompletedObjectiveParent != null)
            {
                _incompletedObjectiveParent.SetActive(visible);
            }
        }

        private void ShowIncompletedObjective()
        {
            SetIncompletedObjectiveVisability(true);
        }

        private void HideIncompletedObjective()
        {
            SetIncompletedObjectiveVisability(false);
        }

        private void SetCompletedObjectiveVisability(bool visible)
        {
            // Unity's bool conversion here also treats a destroyed object as missing.
            if (_completedObjectiveParent)
            {
                _completedObjectiveParent.SetActive(visible);
            }
        }

        private void ShowCompletedObjective()
        {
            SetCompletedObjectiveVisability(true);
        }

        private void HideCompletedObjective()
        {
            SetCompletedObjectiveVisability(false);
        }

        private void RaiseShowButtonClickEvent()
        {
            if (OnShowButtonClickEvent != null)
            {
                // Passes the bound informer so a listener handling many rows knows which objective
                // was chosen.
                OnShowButtonClickEvent(ObjectiveInformer);
            }
        }

        private void SubscribeToObjectiveUpdateData()
        {
            // Both disposables are kept so OnDestroy can end the subscriptions along with the row.
            _currentProgressDisposable = ObjectiveInformer.CurrentProgress.Subscribe(UpdateObjectiveProgress);
            _updateStateDisposable = ObjectiveInformer.CurrentState.Subscribe(UpdateProgressState);
        }

        /// <summary>
        /// The pushed state is ignored; UpdateObjectiveStatus rereads it from the informer.
        /// </summary>
        private void UpdateProgressState(QuestStates questState)
        {
            UpdateObjectiveStatus();
        }

        private void UpdateObjectiveProgress(int obj)
        {
            InitObjectiveDescription();
        }

        private void DisposeObjectiveUpdateData()
        {
            // Null checks cover a row destroyed before Init ever subscribed.
            if (_updateStateDisposable != null)
            {
                _updateStateDisposable.Dispose();
            }

            if (_currentProgressDisposable != null)
            {
                _currentProgressDisposable.Dispose();
            }
        }
    }
}
