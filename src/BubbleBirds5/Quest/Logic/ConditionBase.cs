/*
 * Keeps the shared state of one quest condition. State is read from and written to an attached
 * saved ConditionData record, so it reads none until a record is attached. Initialize attaches the
 * record and lets the subclass parse its "data" params. It then calls UpdateState and OnInit, and
 * only then the callback. Changes to State or IsActive re-evaluate GetStateEnable, and a flip of
 * that result calls OnEnable (which re-runs UpdateState) or OnDisable. Subclasses supply the
 * parsing, the state rule and the goal list.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Profile;

namespace BubbleBirds5.Quest.Logic {
    public abstract class ConditionBase : ICondition {
        public event Action<ICondition> OnChangeState;
        public event Action<ICondition> OnChangeProgress;

        private string _ID = string.Empty;
        private ConditionState _State;
        /// <summary>
        /// Starts at -1, below the 0..1 range, until a subclass sets Progress.
        /// </summary>
        private float _Progress = -1;
        private bool _IsActive;
        /// <summary>
        /// Last GetStateEnable result, kept so OnEnable and OnDisable run only on a change and not
        /// on every check.
        /// </summary>
        private bool _IsEnable;
        private ConditionData _progressCondition;

        // Properties.
        public string ID { get { return _ID; } }
        public ConditionState State
        {
            get
            {
                if (_progressCondition == null) return ConditionState.none;
                else return _progressCondition.state;
            } 
            
            // With no record attached, the setter does nothing. OnChangeState is raised before
            // CheckStateEnable, so handlers see the new state before OnEnable or OnDisable runs.
            protected set {
                if(_progressCondition != null) {
                    if (value != _progressCondition.state) {
                        _progressCondition.state = value;

                        if (OnChangeState != null) {
                            OnChangeState(this);
                        }
                        CheckStateEnable();
                    }
                }
            }
        }
        public float Progress
        {
            get { return _Progress; }
            // Only the upper bound is clamped: 1.5 becomes 1, while -0.2 stays -0.2.
            // OnChangeProgress is raised on every set, even when the value is unchanged.
            set { 
                _Progress = value;
                if (_Progress > 1f) _Progress = 1f;

                if (OnChangeProgress != null)
                {
                    OnChangeProgress(this);
                }
            }
        }
        public bool IsActive {
            get { return _IsActive; }
            // For example, setting true while State is inProgress enables the condition, and
            // OnEnable then recomputes the state.
            set {
                _IsActive = value;
                CheckStateEnable();
            }
        }
        protected ConditionData SaveData { get { return _progressCondition; } }

        public abstract List<GoalQuestParam> GoalsConditionData { get; }

        public void Initialize(string id, JSONObject conditionParams, ConditionData progress, Action onComplete) {
            _ID = id;
        
            _progressCondition = progress;
            if (_progressCondition != null) {
                if(conditionParams.ContainsKey("dataType")) {
                    string typeCondition = conditionParams.GetString("dataType");
                    // If the dataType name resolves, the record's existing data is carried over by
                    // serializing it to JSON and parsing it into the new typed object, which then
                    // replaces it. If the name does not resolve, the record's data is left as it
                    // was.
                    IConditionParam typeSaveParam = CreateCondition(typeCondition) as IConditionParam;
                    if (typeSaveParam != null) {
                        if(_progressCondition.data != null) {
                            typeSaveParam.ParseJSON(_progressCondition.data.ToJSON());
                        }
                        _progressCondition.data = typeSaveParam;
                    }
                }
            }

            if(conditionParams.ContainsKey("data")) {
                ParseConditionParam(conditionParams.GetObject("data"));
            }

            // State is computed before OnInit, so subclass OnInit code sees the state derived from
            // the saved record.
            UpdateState();

            OnInit();

            if (onComplete != null) {
                onComplete();
            }
        }

        /// <summary>
        /// The State setter compares against the new record's stored state, so events fire only
        /// when UpdateState's result differs from what that record already holds.
        /// </summary>
        public void UpdateQuestProgress(ConditionData questProgress) {
            _progressCondition = questProgress;
            UpdateState();
        }

        protected abstract void ParseConditionParam(JSONObject dataParam);
        protected abstract void UpdateState();
        public virtual void ProcessQuestProgress() {

        }

        public virtual void ProcessComplete() {

        }

        protected virtual void OnInit() {

        }

        protected virtual void OnEnable() {
            UpdateState();
        }
        protected virtual void OnDisable() { }
        /// <summary>
        /// Inactive gives false. When active, none gives false and inProgress or completed give
        /// true; any other state keeps the IsActive value, true.
        /// </summary>
        protected virtual bool GetStateEnable() {
            var result = IsActive;
            if (IsActive) {
                switch (State) {
                    case ConditionState.none: result = false; break;
                    case ConditionState.inProgress:
                    case ConditionState.completed:
                        result = true;
                        break;
                }
            }

            return result;
        }

        // Function.
        private IConditionParam CreateCondition(string type) {
            // Example: dataType "Foo" resolves to CalveVel.Profile.Foo. Type.GetType without an
            // assembly name only searches the calling assembly and mscorlib.
            string fullTypeCondition = string.Format("CalveVel.Profile.{0}", type);
            Type customType = Type.GetType(fullTypeCondition);
            if (customType != null) {
                return Activator.CreateInstance(customType) as IConditionParam;
            }
            return null;
        }
        private void CheckStateEnable() {
            bool isEnable = GetStateEnable();
            if(isEnable != _IsEnable) {
                _IsEnable = isEnable;
                if (_IsEnable) {
                    OnEnable();
                } else {
                    OnDisable();
                }
            }
        }
    }
}
