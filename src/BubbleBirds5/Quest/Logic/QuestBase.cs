/*
 * Runs one quest whose conditions come from a separately loaded data file, and stores the quest's
 * state in a saved QuestData record. Initialize requests the file, and the response is parsed into
 * conditions created by type name. Each condition gets its own saved record and is subscribed to
 * this quest's handlers. After the last condition initializes, OnEndInitialize syncs state from
 * the record, runs OnInit and calls the caller's callback. Any condition state change, or a change
 * to IsActive, makes CheckChangeState recompute the quest state while the quest is active. It then
 * raises OnChangeState on a change and, when enablement flips, sets every condition active or
 * inactive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Profile;
using BubbleBirds5.Quest.Model;

namespace BubbleBirds5.Quest.Logic {
    public abstract class QuestBase : IQuest {
        public event Action<IQuest> OnChangeState;
        public event Action<IQuest> OnChangeProgress;

        private string _ID = string.Empty;
        private int _questNumber;
        /// <summary>
        /// Average of the condition progresses from GetProgress. The public Progress property
        /// reports from State instead of this field.
        /// </summary>
        private float _Progress = -1;
        private float _prevProgress = -1;
        /// <summary>
        /// State reads this with no null check, so it must be set by Initialize before State or
        /// CheckChangeState is used.
        /// </summary>
        private QuestData _questProgress;
        private Action _onComplete;

        private List<ICondition> _completeCondition = new List<ICondition>();

        // Properties.
        public string ID { get { return _ID; } }
        public int QuestNumber { get { return _questNumber; } }
        public QuestData ProgressData { get { return _questProgress; } }
        public QuestState State
        {
            get
            {
                return _questProgress.State;
            }

            // Writes the record and re-runs CheckChangeState only when the value differs.
            protected set {
                if (value != _questProgress.State) {
                    _questProgress.State = value;
                    CheckChangeState();
                }
            }
        }
        public float Progress
        {
            get
            {
                // For example, a quest in completed that is not yet closed reads 0.
                return State == QuestState.closed ? 1 : 0;
            }
        }

        /// <summary>
        /// Activating recomputes the state from the conditions. If the result is inProgress or
        /// completed, the quest becomes enabled and every condition is set active.
        /// </summary>
        public bool IsActive { get { return _IsActive; } set {
                _IsActive = value;
                CheckChangeState();
            }
        }
        
        private QuestReward _reward;

        public virtual string Title {
            get {
                return string.Empty;
            }
        }
        public virtual string Description {
            get {
                // For example, ID "Q_1" looks up the localization key "Quests/Q_1_desc".
                return I2.Loc.ScriptLocalization.Get(string.Format("Quests/{0}_desc", ID));
            }
        }
        public List<ICondition> CompleteСonditions {
            get {
                return _completeCondition;
            }
        }

        /// <summary>
        /// Last state announced through OnChangeState. Starts at QuestState's default value.
        /// </summary>
        private QuestState _prevState;
        private bool _IsActive;
        private bool _IsEnable;

        public void Initialize(string id, int number, string dataFileName, QuestData questProgress, Action onComplete) {
            _ID = id;
            _questNumber = number;
            _questProgress = questProgress;

            // Kept until OnEndInitialize, which runs after the file loads or fails.
            _onComplete = onComplete;

            // Loading is asynchronous. The onComplete callback runs only after the file request
            // ends and every condition made from the file has initialized.
            CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Helpers.XSF.XSFHttpManager>.Instance.GetFileAsString(dataFileName, OnLoadQuestFileData, null);
        }

        /// <summary>
        /// A condition whose ID is missing from CompleteConditionsParam keeps its previous record.
        /// State is checked before progress, so state handlers fire first.
        /// </summary>
        public void UpdateQuestProgress(QuestData questProgress) {
            _questProgress = questProgress;

            foreach(var cond in _completeCondition) {
                if(questProgress.CompleteConditionsParam.ContainsKey(cond.ID)) {
                    cond.UpdateQuestProgress(questProgress.CompleteConditionsParam[cond.ID]);
                }
            }

            CheckChangeState();
            CheckChangeProgress();
        }

        public virtual void ProcessQuestProgress() {

        }

        /// <summary>
        /// Applies rewards only when a "rewards" array was parsed and holds at least one entry.
        /// orderShow is passed as 99.
        /// </summary>
        public virtual void ProcessQuestComplete() {
            // выдаем нагаду
            if (_reward != null && _reward.Rewards.Count > 0) {
                CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.Shop.RewardApplyController>.Instance.ApplyRewards(_reward.Rewards, new BubbleBirds5.Controller.Shop.InfoApplyReward() { orderShow = 99 });
            }
        }

        /// <summary>
        /// Returns goal entries concatenated in condition order. With no conditions, the list is
        /// empty.
        /// </summary>
        public virtual List<GoalQuestParam> GetCurrentGoalsParams() {
            var result = new List<GoalQuestParam>();
            foreach (var complete in _completeCondition) {
                result.AddRange(complete.GoalsConditionData);
            }
            return result;
        }

        protected virtual void OnEnable() {
            SetActiveAllCondition(true);
        }
        protected virtual void OnDisable() {
            SetActiveAllCondition(false);
        }

        /// <summary>
        /// Only an active quest in inProgress or completed is enabled. none, closed and failed
        /// disable it.
        /// </summary>
        protected virtual bool GetStateEnable() {
            var result = IsActive;
            if (IsActive) {
                switch (State) {
                    case QuestState.none:
                    case QuestState.closed:
                    case QuestState.failed:
                        result = false;
                        break;
                    case QuestState.inProgress:
                    case QuestState.completed:
                        result = true;
                        break;

                }
            }

            return result;
        }

        /// <summary>
        /// For example, [completed, inProgress] returns inProgress at the second entry. [completed,
        /// completed] returns completed, and [completed, none] returns none. An empty list leaves
        /// isAllCompleted true, so it returns completed.
        /// </summary>
        protected virtual QuestState ValidateState() {
            // Защита от перезаписи финальных состояний.
            if (State == QuestState.failed || State == QuestState.closed) {
                return State;
            }

            bool isAllCompleted = true;
            var curState = QuestState.none;

            foreach (var condition in _completeCondition) {
                if (isAllCompleted && condition.State != ConditionState.completed) {
                    isAllCompleted = false;
                }

                if (condition.State == ConditionState.inProgress) {
                    curState = QuestState.inProgress;
                    break;
                }
            }

            if (isAllCompleted) {
                curState = QuestState.completed;
            }

            return curState;
        }

        protected abstract void OnInit();
        /// <summary>
        /// Only CollectionInventory conditions are checked, and the first incomplete one stops the
        /// loop. With none present, the result is true.
        /// </summary>
        public virtual bool IsInventoryCollected() {
            bool isCollected = true;

            foreach(var condition in _completeCondition) {
                if(condition is CollectionInventory) {
                    isCollected = isCollected && condition.State == ConditionState.completed;
                }

                if (!isCollected) {
                    break;
                }
            }

            return isCollected;
        }

        private void OnLoadQuestFileData(CalveVel.Helpers.Http.HttpResult httpResult) {
            // On a failed request the quest ends its initialization without conditions, as on a
            // parse error.
            if (httpResult.ResponseState == CalveVel.Helpers.Http.HttpResult.ResponseStatesEnum.OK) {
                try {
                    var jsonData = Boomlagoon.JSON.JSONObject.Parse(httpResult.ResponseString);
                    // OnEndInitialize is handed to the last created condition, or called at the end
                    // of the parse when not every condition type resolves or the list is empty.
                    ParseJSONQuest(jsonData, OnEndInitialize);
                } catch (Exception ex) {
                    Debug.LogException(ex);
                    OnEndInitialize();
                }
            }
            else {
                OnEndInitialize();
            }
        }

        private void ParseJSONQuest(Boomlagoon.JSON.JSONObject data, Action onComplete) {
            // Unsubscribes and drops any conditions from an earlier parse before building the new
            // list.
            ClearConditions();
            // Ревард.
            if(data.ContainsKey("rewards")) {
                var jsonRewards = data["rewards"].Array;
                _reward = new QuestReward(jsonRewards);
            }

            int leftCondition = 0;
            if (data.ContainsKey("completeConditions")) {
                var jsonConditions = data["completeConditions"].Array;
                // The countdown is decremented only for conditions that were created, so unknown
                // types in the list mean the count never reaches 0 and onComplete is called below.
                leftCondition = jsonConditions.Length;
                foreach (var jsonCondition in jsonConditions) {
                    string id = string.Empty;
                    ICondition qc = null;
                    var jsonObjectCondition = jsonCondition.Obj;
                    Boomlagoon.JSON.JSONObject conditionParams = null;

                    if (jsonObjectCondition.ContainsKey("id")) {
                        id = jsonObjectCondition["id"].Str;
                    }

                    if (jsonObjectCondition.ContainsKey("conditionParam")) {
                    conditionParams = jsonObjectCondition["conditionParam"].Obj;
                    }

                    if (jsonObjectCondition.ContainsKey("conditionType")) {
                        string conditionTypeID = jsonObjectCondition["conditionType"].Str;
                        qc = CreateCondition(conditionTypeID);
                        if (qc != null) {
                            leftCondition--;
                            _completeCondition.Add(qc);
                            // For example, with three entries that all resolve, the countdown goes
                            // 2, 1, 0, so only the third condition receives onComplete. If the
                            // third entry's type does not resolve, none receives it and the
                            // countdown stays 1.
                            qc.Initialize(id, conditionParams, _questProgress.GetConditionParam(id), leftCondition == 0 ? onComplete : null);
                            SubscribOnCondition(qc);
                        }
                    }
                }
            }

            // A file without "completeConditions" leaves the count at 0 and the list empty, so
            // onComplete still runs here.
            if (leftCondition > 0 || _completeCondition.Count == 0) {
                onComplete();
            }
        }

        /// <summary>
        /// Syncs state and runs OnInit before notifying the caller, so the caller sees a ready
        /// quest.
        /// </summary>
        private void OnEndInitialize() {
            OnCompleteParseQuest();
            if (_onComplete != null) {
                _onComplete();
            }
        }

        /// <summary>
        /// Unsubscribing first stops removed conditions from still calling back into this quest.
        /// </summary>
        private void ClearConditions() {
            foreach(var cond in _completeCondition) {
                UnsubcribFromCondition(cond);
            }
            _completeCondition.Clear();
        }

        private void SubscribOnCondition(ICondition cond) {
            // Removing the handlers before adding them keeps a repeated subscribe from attaching
            // them twice.
            UnsubcribFromCondition(cond);

            cond.OnChangeProgress += OnUpdateProgressCondition;
            cond.OnChangeState += OnUpdateStateCondition;
        }
        private void UnsubcribFromCondition(ICondition cond) {
            cond.OnChangeProgress -= OnUpdateProgressCondition;
            cond.OnChangeState -= OnUpdateStateCondition;
        }

        private ICondition CreateCondition(string type)
        {
            // For example, "ConditionShareFb" becomes BubbleBirds5.Quest.Logic.ConditionShareFb.
            // Null is returned when the type is not found or is not an ICondition.
            string fullConditonType = string.Format("BubbleBirds5.Quest.Logic.{0}", type);
            Type customType = Type.GetType(fullConditonType);
            if (customType != null)
            {
                return Activator.CreateInstance(customType) as ICondition;
            }
            return null;
        }
        // Function.
        private void OnCompleteParseQuest() {
            UpdateQuestProgress(_questProgress); // Проверяем состояние и заполнившиеся данные.
            OnInit();
        }

        private void OnUpdateStateCondition(ICondition curCondition) {
            CheckChangeState();
        }
        private void OnUpdateProgressCondition(ICondition curCondition) {
            CheckChangeProgress();
        }

        /// <summary>
        /// For example, progresses 0.5 and 1 average to 0.75. A condition never given progress adds
        /// its initial -1, so [-1, 1] gives 0. With no conditions, the float division 0/0 yields
        /// NaN.
        /// </summary>
        private float GetProgress() {
            float result = 0;
            for(int i = 0, length = _completeCondition.Count; i < length; ++i) {
                result += _completeCondition[i].Progress;
            }

            return result / (1f * _completeCondition.Count);
        }
        /// <summary>
        /// Writes the record directly rather than through the State setter, which would call back
        /// into this method. The change test compares against _prevState, not the record's old
        /// value. An inactive quest skips the recompute but still re-checks enablement.
        /// </summary>
        private void CheckChangeState() {
            if (IsActive) {
                _questProgress.State = ValidateState();
                if (_prevState != State) {
                    _prevState = State;

                    if (OnChangeState != null) {
                        OnChangeState(this);
                    }
                }
            }

            CheckStateEnable();
        }
        /// <summary>
        /// Recomputes and raises OnChangeProgress on every call, changed or not.
        /// </summary>
        private void CheckChangeProgress() {
            _Progress = GetProgress();
            if (OnChangeProgress != null) {
                OnChangeProgress(this);
            }
        }

        private void OnGetFileDataQuest() {

        }

        private void SetActiveAllCondition(bool val) {
            foreach(var cond in _completeCondition) {
                cond.IsActive = val;
            }
        }

        /// <summary>
        /// Acts only on a flip of GetStateEnable, so conditions are activated or deactivated once
        /// per transition.
        /// </summary>
        private void CheckStateEnable() {
            bool isEnable = GetStateEnable();
            if (isEnable != _IsEnable) {
                _IsEnable = isEnable;
                if (_IsEnable) {
                    OnEnable();
                }
                else {
                    OnDisable();
                }
            }
        }
    }
}
