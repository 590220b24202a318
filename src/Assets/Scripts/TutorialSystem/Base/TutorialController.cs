/*
 * Drives a tutorial through its numbered steps, and each step through the phases of the
 * HandleStepState enum in value order. OnNextStepState advances _stepStateIndex and pushes the
 * phase into _stepState, whose subscriber runs that phase. Command phases execute a copied command
 * list one command at a time, with each command's completion event pulling in the next. The
 * listener phase waits until every exit listener reports its event. Once the index passes the last
 * phase, CompleteStep moves on to the next step or, past TotalStep, marks the state passed and
 * raises OnTutorialCompleteEvent. StartTutorial begins fresh, while Init resumes a saved
 * TutorialState and makes the wait phase block on trigger conditions.
 */
using Assets.Scripts.TriggerSystems.EventMessage;
using Assets.Scripts.TutorialSystem.EventMessage;
using Assets.Scripts.TutorialSystem.StaticData;
using Assets.Scripts.TutorialSystem.View;
using Assets.Scripts.EventNotificationSystem;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using QuestSystem.EventMessage.Analytics;


namespace Assets.Scripts.TutorialSystem.Base {
    public class TutorialController :
        ITutorialController,
        IHandleEventMessage<ContinueTutorialMessage>,
        IHandleEventMessage<global::TutorialSystem.EventMessage.CloseTutorial> {
        private TutorialStaticData _staticData;
        private SingleStepStaticData _singleStepStaticData;
        /// <summary>
        /// Holds -1 before a step's first phase. OnNextStepState increments it before reading, so
        /// the first phase is index 0, and any value at or past the array length ends the step.
        /// </summary>
        private int _stepStateIndex;
        private AbstractCommand _currentCommand;
        private List<AbstractCommand> _currentStepCommands;
        private List<BaseEventListener> _currentStepEventListeners;
        private TutorialState _state;

        private readonly Subject<HandleStepState> _stepState = new Subject<HandleStepState>();
        /// <summary>
        /// Holds the phases in enum value order, as Enum.GetValues returns them. _stepStateIndex
        /// indexes this array, so reordering the enum reorders the phases of every step.
        /// </summary>
        private readonly HandleStepState[] _stepStatesArray = System.Enum.GetValues(typeof(HandleStepState)).Cast<HandleStepState>().ToArray();

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public event Action<TutorialStaticData> OnTutorialCompleteEvent;
        public event Action<TutorialStaticData, int> OnStepCompleteEvent;

        private readonly ITutorialCommandProvider _commandProvider;

        //  Dynamic params.
        private bool _enableLog = false;
        /// <summary>
        /// Set to true only by Init. While it is true, the wait phase of any step with a trigger
        /// condition ID blocks until a matching ContinueTutorialMessage arrives.
        /// </summary>
        private bool _continueTutorial = false;
        /// <summary>
        /// True from the moment the exit listeners are subscribed until ClearEventListeners runs.
        /// It tells the CloseTutorial handler whether a screen tap can be posted now.
        /// </summary>
        private bool _subscribtionComplete = false;
        /// <summary>
        /// Records a CloseTutorial that arrived before the listeners were subscribed.
        /// HandleListeners acts on it, and the exit phase discards it.
        /// </summary>
        private bool _forseClose = false;

        #region Init and deinit
        private TutorialController(ITutorialCommandProvider commandProvider) {
            // The UniRx Subject calls this handler synchronously inside OnNext, so phases that
            // finish at once all run within one call stack.
            _stepState.Subscribe(OnStepStateChangedHandler).AddTo(_compositeDisposable);
            _commandProvider = commandProvider;
        }

        public static TutorialController Create(ITutorialCommandProvider commandProvider) {
            return new TutorialController(commandProvider);
        }
        #endregion

        #region ITutorialController
        /// <summary>
        /// Fresh start: ResetTutorialData nulls the step data, so the private StartTutorial goes
        /// straight to CompleteStep. That method advances _state.Step from whatever
        /// TutorialState.Create set and prepares that step.
        /// </summary>
        public void StartTutorial(TutorialStaticData staticData) {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, tutorialName: {1}", GetType().Name, staticData.Name); }
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<global::TutorialSystem.EventMessage.CloseTutorial>(this);
            _staticData = staticData;
            ResetStepStateIndex();
            ResetTutorialData();
            _state = TutorialState.Create(staticData);
            _continueTutorial = false;
            StartTutorial();
        }

        /// <summary>
        /// Callers get the result of TutorialState.Create applied to the live state, not the _state
        /// field itself.
        /// </summary>
        public TutorialState GetState() {
            return TutorialState.Create(_state);
        }

        /// <summary>
        /// Resume path: the saved step is resolved with fromLoad, so UseAnotherStep and
        /// SkipThisStep redirects apply. Setting _continueTutorial makes wait phases honour trigger
        /// conditions from here on.
        /// </summary>
        public void Init(TutorialState state, TutorialStaticData staticData) {
            _staticData = staticData;
            ResetStepStateIndex();
            _state = state;
            PrepareCurrentStep(true);
            _continueTutorial = true;
            StartTutorial();
        }
        #endregion

        #region ITutorialController helpers
        private void StartTutorial() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, StartTutorial", GetType().Name); }
            // After Init this holds the resolved saved step, so its phases start. If the lookup
            // failed, or StartTutorial nulled it, the step is completed and the next one is
            // prepared.
            if (_singleStepStaticData != null) {
                OnNextStepState();
            } else {
                CompleteStep();
            }
        }

        private void OnStepStateChangedHandler(HandleStepState state) {
            if (_enableLog) { Debug.LogFormat("[{0}] OnStepStateChangedHandler - OK, state: {1}", GetType().Name, state); }
            switch (state) {
                case HandleStepState.WaitForCondition: {
                    HandleWaitForCondition();
                    break;
                }
                case HandleStepState.OnStepEnter: {
                    HandleOnStepEnterCommands();
                    break;
                }
                case HandleStepState.OnStepRun: {
                    HandleOnStepRunCommands();
                    break;
                }
                case HandleStepState.OnStepEndListeners: {
                    HandleOnStepEndListeners();
                    break;
                }
                case HandleStepState.OnStepExit: {
                    // Clearing here means a CloseTutorial left pending during a step without
                    // listeners does not carry into the exit commands or the next step.
                    _forseClose = false;
                    HandleOnStepExitCommands();
                    break;
                }
            }
        }

        private void HandleOnStepEnterCommands() {
            if (_enableLog) { Debug.LogFormat("[{0}] HandleOnStepEnterCommands - OK", GetType().Name); }
            PrepareOnStepEnterCommands();
            GetNextCommand();
        }

        private void PrepareOnStepEnterCommands() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, PrepareOnStepEnterCommands", GetType().Name); }
            PrepareStepStateCommands(_singleStepStaticData.OnStepEnterCommands);
        }

        private void HandleOnStepRunCommands() {
            if (_enableLog) { Debug.LogFormat("[{0}] HandleOnStepRunCommands - OK", GetType().Name); }
            PrepareOnStepRunCommands();
            GetNextCommand();
        }

        private void PrepareOnStepRunCommands() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, PrepareOnStepRunCommands", GetType().Name); }
            PrepareStepStateCommands(_singleStepStaticData.OnStepRunCommands);
        }

        private void HandleOnStepExitCommands() {
            _forseClose = false;
            if (_enableLog) { Debug.LogFormat("[{0}] HandleOnStepExitCommands - OK", GetType().Name); }
            PrepareOnStepExitCommands();
            GetNextCommand();
        }

        private void PrepareOnStepExitCommands() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, PrepareOnStepExitCommands", GetType().Name); }
            PrepareStepStateCommands(_singleStepStaticData.OnStepExitCommands);
        }

        private void HandleOnStepEndListeners() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, HandleOnStepEndListeners", GetType().Name); }
            PrepareOnStepEndListeners();
            HandleListeners();
        }

        private void HandleListeners() {
            if (_enableLog) { Debug.LogFormat("[{0}] HandleListeners - OK", GetType().Name); }
            // With no listeners the phase ends at once. With listeners, control returns here and
            // resumes in OnEventHappenedHandler once they fire.
            if (_currentStepEventListeners != null && _currentStepEventListeners.Count > 0) {
                foreach (var eventListener in _currentStepEventListeners) {
                    // The handler is attached before Subscribe, so an event raised immediately
                    // inside Subscribe is still seen.
                    eventListener.OnEventHappened += OnEventHappenedHandler;
                    eventListener.Subscribe();
                }
                // This flag is cleared with the listeners, so a CloseTutorial later in this phase
                // posts a tap at once.
                _subscribtionComplete = true;
                if (_forseClose) {
                    _forseClose = false;
                    EventNotificationSystem.EventNotificationSystem.Global.Post(this, new TutorialScreenTapMessage());
                }
                return;
            }
            ClearEventListeners();
            OnNextStepState();
        }

        private void PrepareOnStepEndListeners() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, PrepareOnStepEndListeners", GetType().Name); }
            var stepEventListeners = _singleStepStaticData.OmStepExitConditions;
            // The list is copied so that ClearEventListeners can Clear it without emptying the
            // step data's own list.
            _currentStepEventListeners = (stepEventListeners != null) ? new List<BaseEventListener>(stepEventListeners) : null;
        }

        private void PrepareStepStateCommands(List<AbstractCommand> stepStateCommands) {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, PrepareStepStateCommands", GetType().Name); }
            // The list is copied, so GetNextCommand removes entries only from this copy and
            // leaves the static data's own list intact.
            _currentStepCommands = (stepStateCommands != null) ? new List<AbstractCommand>(stepStateCommands) : null;
        }

        private void HandleCurrentCommand() {
            if (_enableLog) { Debug.LogFormat("<color=red>[{0}] HandleCurrentCommand - OK, name: {1}</color>", GetType().Name, _currentCommand.Name); }
            // Subscribing before Execute catches a command that completes synchronously inside
            // Execute.
            _currentCommand.OnCommandCompleteEvent += OnCommandCompleteHandler;
            _currentCommand.Initialize(_commandProvider);
            _currentCommand.Execute();
        }

        private void OnCommandCompleteHandler(AbstractCommand command) {
            if (_enableLog) { Debug.LogFormat("[{0}] OnCommandCompleteHandler - OK, name: {1}", GetType().Name, command.Name); }
            // Detached so that the same command object held by the step data does not call this
            // handler twice if it is executed again.
            command.OnCommandCompleteEvent -= OnCommandCompleteHandler;
            GetNextCommand();
        }

        private void OnEventHappenedHandler(BaseEventListener eventListener) {
            if (_enableLog) { Debug.LogFormat("[{0}] OnEventHappenedHandler - OK, name: {1}", GetType().Name, eventListener.Name); }
            // The listener detaches itself after firing, so a repeat of its event does not trigger
            // another completion check.
            eventListener.OnEventHappened -= OnEventHappenedHandler;
            eventListener.Unsubscribe();

            CheckStepCompleteEvents();
        }

        private void CheckStepCompleteEvents() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, CheckStepCompleteEvents", GetType().Name); }
            // Starts true, so a null listener list counts as all events having happened. Example:
            // with listeners A and B, A firing finds B.IsEventHappened false and returns; when B
            // fires the check passes and the phase advances.
            var allStepCompleteEventsIsHappened = true;

            if (_currentStepEventListeners != null) {
                foreach (var eventListener in _currentStepEventListeners) {
                    if (!eventListener.IsEventHappened) {
                        allStepCompleteEventsIsHappened = false;
                        break;
                    }
                }
            }

            if (!allStepCompleteEventsIsHappened) return;

            ClearEventListeners();
            OnNextStepState();
        }

        private void ClearEventListeners() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, ClearEventListeners", GetType().Name); }
            // Reset even when the list is already null, so a later CloseTutorial goes back to
            // being deferred.
            _subscribtionComplete = false;
            if (_currentStepEventListeners == null) return;

            _currentStepEventListeners.Clear();
            _currentStepEventListeners = null;
        }

        private void GetNextCommand() {
            if (_enableLog) { Debug.LogFormat("[{0}] GetNextCommand - OK", GetType().Name); }

            if (_currentCommand != null) {
                // The finished command is removed from this phase's copy of the command list, so
                // the step data keeps its commands and can replay them.
                _currentStepCommands.Remove(_currentCommand);
                _currentCommand = null;
            }

            // Always takes index 0, because the finished command was just removed and the head of
            // the list is the next command. An empty or null list ends the phase.
            if (_currentStepCommands != null && _currentStepCommands.Count > 0) {
                _currentCommand = _currentStepCommands[0];
                HandleCurrentCommand();
                return;
            }

            OnNextStepState();
        }

        private void OnNextStepState() {
            if (_enableLog) { Debug.LogFormat("[{0}] OnNextStepState - OK, _stepStateIndex: {1}", GetType().Name, _stepStateIndex); }
            _stepStateIndex++;

            // CompleteStep resets the index, so index 1 is reached once per step. This start
            // message, carrying the tutorial's SerialIndex, is therefore posted at the second
            // phase of every step.
            if (_stepStateIndex == 1) {
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new EventTutorialStartMessage(_staticData.SerialIndex));
            }

            // Example: with five enum values, index 5 completes the step instead of emitting a
            // phase.
            if (_stepStateIndex >= _stepStatesArray.Length) {
                CompleteStep();
                return;
            }

            _stepState.OnNext(GetStepState());
        }

        private HandleStepState GetStepState() {
            var result = _stepStatesArray[_stepStateIndex];
            if (_enableLog) { Debug.LogFormat("[{0}] GetStepState - OK, result: {1}", GetType().Name, result); }
            return result;
        }

        private void ResetStepStateIndex() {
            _stepStateIndex = -1;
        }

        private void ResetTutorialData() {
            _singleStepStaticData = null;
            _currentCommand = null;
            _currentStepCommands = null;
            _currentStepEventListeners = null;
        }

        private void PrepareCurrentStep(bool fromLoad = false) {
            if (_enableLog) { Debug.LogFormat("[{0}] PrepareCurrentStep - OK, fromLoad: {1}", GetType().Name, fromLoad); }
            // Step 0 is treated as step 1, so a state starting at zero begins on the first step.
            if (_state.Step == 0) {
                _state.Step++;
            }

            _singleStepStaticData = GetCurrentStepData(_state.Step, fromLoad);
            if (_singleStepStaticData == null) {
                Debug.LogErrorFormat("[{0}] Cann't find single step data with step number: {1}", GetType().Name, _state.Step);
            }
        }

        private SingleStepStaticData GetCurrentStepData(int currentStep, bool fromLoad = false) {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, GetCurrentStepData", GetType().Name); }
            // Matches by StepNumber first. If nothing matches, it falls back to list position; for
            // example, step 3 with no StepNumber 3 entry takes TutorialSteps[2].
            var result = _staticData.TutorialSteps.Find(step => step.StepNumber == currentStep);

            if (result == null) {
                var stepNumberByIndex = currentStep - 1;
                if (stepNumberByIndex >= 0 && stepNumberByIndex < _staticData.TutorialSteps.Count) {
                    result = _staticData.TutorialSteps[stepNumberByIndex];
                }
            }

            if (result != null) 
            {
                if (fromLoad) 
                {
                    // Load redirects chain because the recursive calls keep fromLoad true. A
                    // target step that is itself redirected or skipped is followed too, and
                    // _state.Step ends on the step actually used. Example: loading step 4 marked
                    // SkipThisStep sets Step to 5 and resolves step 5.
                    if (result.UseAnotherStep) 
                    {
                        _state.Step = result.StepToUseOnLoad;
                        result = GetCurrentStepData(result.StepToUseOnLoad, true);
                    } 
                    else if (result.SkipThisStep) 
                    {
                        result = GetCurrentStepData(++_state.Step, true);
                    }
                }
            }
            return result;
        }

        private void CompleteStep() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, CompleteStep", GetType().Name); }
            ResetStepStateIndex();

            // The step-complete event carries the incremented number. Example: step 3 of TotalStep
            // 3 becomes 4, the event is raised with 4, then Step is clamped back to 3 and the
            // tutorial completes.
            _state.Step++;

            RaiseOnStepCompleteEvent(_state.Step);

            if (_state.Step > _state.TotalStep) {
                _state.Step = _state.TotalStep;
                CompleteTutorial();
                return;
            }

            PrepareCurrentStep();
            OnNextStepState();
        }

        private void CompleteTutorial() {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, CompleteTutorial", GetType().Name); }
            // IsPassed is set before the event, so handlers that read the state see it as
            // completed.
            _state.IsPassed = true;

            if (OnTutorialCompleteEvent != null) {
                OnTutorialCompleteEvent(_staticData);
            }
        }

        private void RaiseOnStepCompleteEvent(int step) {
            if (_enableLog) { Debug.LogFormat("[{0}] StartTutorial - OK, RaiseOnStepCompleteEvent", GetType().Name); }
            if (OnStepCompleteEvent != null) {
                OnStepCompleteEvent(_staticData, step);
            }
        }
        #endregion

        #region Condition subscribtions helpers
        private void HandleWaitForCondition() {
            if (_enableLog) { Debug.LogFormat("[{0}] HandleWaitForCondition - OK", GetType().Name); }
            var hasCondition = !string.IsNullOrEmpty(_singleStepStaticData.TriggerConditionIDToContinue);

            // Fresh starts skip the wait. Only a controller set up by Init, on a step with a
            // non-empty TriggerConditionIDToContinue, posts StartTriggerMessage and waits.
            if (!_continueTutorial) {
                OnNextStepState();
            } else if (!hasCondition) {
                OnNextStepState();
            } else {
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new StartTriggerMessage(_singleStepStaticData.TriggerConditionIDToContinue));
                // The phase stays parked here until Handle receives a ContinueTutorialMessage
                // naming this tutorial.
                SubsribeToEventNotification();
            }
        }

        private void SubsribeToEventNotification() {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<ContinueTutorialMessage>(this);
        }

        private void UnsubscribeFromEventNotification() {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<ContinueTutorialMessage>(this);
        }
        #endregion

        #region IHandleEventMessage
        public void Handle(object sender, ContinueTutorialMessage eventMessage) {
            if (_enableLog) { Debug.LogFormat("[{0}] Handle<ContinueTutorialMessage> OK, tutorialName:{1}", GetType().Name, eventMessage.TutorialName); }
            var tutorialName = _staticData.ID;
            // Messages for other tutorials are ignored and the subscription stays, so only a
            // matching ID advances the phase.
            if (!tutorialName.Equals(eventMessage.TutorialName)) return;
            UnsubscribeFromEventNotification();
            OnNextStepState();
        }

        public void Handle(object sender, global::TutorialSystem.EventMessage.CloseTutorial eventMessage) {
            // If the listeners are already subscribed, the tap is posted at once. Otherwise it is
            // deferred until HandleListeners subscribes them.
            if (_subscribtionComplete) {
                _forseClose = false;
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new TutorialScreenTapMessage());
            } else {
                _forseClose = true;
            }

        }
        #endregion
    }
}
