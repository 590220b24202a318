/*
 * Base for quest objectives that each react to one event message type. A subclass implements
 * Handle to move _currentProgress and _currentState forward, and calls
 * RaiseQuestObjectiveCompletation once the objective is done. StartProcessing and StopProcessing
 * add and remove the object on the global event notification system, so Handle only runs between
 * those two calls. Progress, state and a derived fraction are exposed as reactive properties.
 * GetState copies progress and state into a QuestObjectiveState for saving, and InitProgress
 * copies them back in.
 */
using System;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.State;
using Assets.Scripts.QuestSystem.StaticData;
using UniRx;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public abstract class BasedObjectiveController<TMessage> : IQuestObjective, IHandleEventMessage<TMessage>, IQuestObjectiveInformer
    {
        protected readonly BaseObjectiveParameter _baseObjectiveParameter;
        public abstract void Handle(object sender, TMessage eventMessage);

        protected readonly ReactiveProperty<float> _calculatedProgress = new ReactiveProperty<float>();
        /// <summary>
        /// Holds the enum's default value until a subclass or InitProgress assigns a state.
        /// </summary>
        protected readonly ReactiveProperty<QuestStates> _currentState = new ReactiveProperty<QuestStates>();
        protected readonly ReactiveProperty<int> _currentProgress = new ReactiveProperty<int>();

        protected BasedObjectiveController(BaseObjectiveParameter parameter)
        {
            _baseObjectiveParameter = parameter;
            // Keeps _calculatedProgress in step with every progress change. A UniRx
            // ReactiveProperty pushes its current value to a new subscriber, so this also runs
            // once during construction. That is why _baseObjectiveParameter must already be
            // assigned above, since Target reads it.
            _currentProgress.Subscribe(progress => _calculatedProgress.Value = (float) progress / (float) Target);
        }

        public int Target => _baseObjectiveParameter.TargetCount;
        public string Name => _baseObjectiveParameter.Name;
        public string Description => _baseObjectiveParameter.FormattedDescription;
        public int ID => _baseObjectiveParameter.ID;
        public ObjectiveTypes ObjectiveType => _baseObjectiveParameter.ObjectiveType;
        /// <summary>
        /// Progress is recomputed whenever the current progress changes and on each read. A
        /// Target of 0 gives Infinity or NaN. For example, 3 of 4 gives 0.75.
        /// </summary>
        public IReadOnlyReactiveProperty<float> CalculatedProgress
        {
            get
            {
                _calculatedProgress.Value = (float) _currentProgress.Value / (float) Target;
                return _calculatedProgress;
            }
        }

        public IReadOnlyReactiveProperty<int> CurrentProgress => _currentProgress;
        public IReadOnlyReactiveProperty<QuestStates> CurrentState => _currentState;
        public string ObjectiveSprite => _baseObjectiveParameter.SpriteName;
        public string NotificationTitle => _baseObjectiveParameter.NotificationTitle;
        public object AdditionalParameter => _baseObjectiveParameter.GetAdditionalParameters();

        public event Action<IQuestObjective> OnQuestObjectiveCompletedEvent;

        public void StartProcessing()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe(this);
        }

        public void StopProcessing()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe(this);
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the abstract Handle, so dispatch from
        /// the event system reaches the subclass logic.
        /// </summary>
        void IHandleEventMessage<TMessage>.Handle(object sender, TMessage eventMessage)
        {
            Handle(sender, eventMessage);
        }

        /// <summary>
        /// Only the state changes here. The object stays subscribed to the event system and keeps
        /// receiving messages until StopProcessing is called.
        /// </summary>
        public void Close()
        {
            _currentState.Value = QuestStates.Closed;
        }

        /// <summary>
        /// The snapshot holds raw progress and target. The fraction is left out because it can be
        /// derived from those two values.
        /// </summary>
        public QuestObjectiveState GetState()
        {
            var state = new QuestObjectiveState
            {
                Target = Target,
                CurrentProgress = _currentProgress.Value,
                Description = Description,
                Name = Name,
                ID = ID,
                ObjectiveState = _currentState.Value
            };
            return state;
        }

        /// <summary>
        /// State is restored before progress, so anything reacting to the progress change already
        /// sees the restored state. Progress is taken as saved and is not clamped to Target.
        /// </summary>
        public void InitProgress(QuestObjectiveState questObjectiveState)
        {
            _currentState.Value = questObjectiveState.ObjectiveState;
            _currentProgress.Value = questObjectiveState.CurrentProgress;
        }

        /// <summary>
        /// Subclasses call this after setting Completed. With no listener attached, the
        /// null-conditional call does nothing.
        /// </summary>
        protected void RaiseQuestObjectiveCompletation()
        {
            OnQuestObjectiveCompletedEvent?.Invoke(this);
        }
    }
}
