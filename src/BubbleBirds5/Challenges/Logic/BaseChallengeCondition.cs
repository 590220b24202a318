//_________________________________________________________________System
using System.Collections.Generic;
//_________________________________________________________________Utils
using UnityEngine;

//_________________________________________________________________Extern(Terceros) libreria
using Boomlagoon.JSON;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.Challenges.Logic
{

    /// <summary>
    /// Per-level context passed from Challenge: the level index, the saved progress, the saved data
    /// object that progress is mirrored into, and the completion callback. Data and callback stay
    /// null for a condition that is not active.
    /// </summary>
    public class ParamChallengeCondition
    {
        public int levelCondition = 0;
        public int progress = 0;
        public CalveVel.Profile.ChallengeData data = null;
        public System.Action<int> onComplete = null;
    }

    [System.Serializable]
    public class BaseChallengeCondition
    {
        [SerializeField]
        private List<BaseReward> rewards = new List<BaseReward>();
        protected string _idChallenge = null;
        private int _curProgressValue = 0;

        private ParamChallengeCondition _curParam = null;
        /// <summary>
        /// This default target is reached only through CompleteChallenge if the JSON has no
        /// needResult.
        /// </summary>
        protected int _maxProgressValue = 100000000;

        public List<BaseReward> Rewards { get { return rewards; } }

        public int Level
        {
            get
            {
                // Requires InitCondition to have run, since _curParam starts as null.
                return _curParam.levelCondition;
            }
        }
        public virtual bool IsCompleteCondition
        {
            get
            {
                return CurProgressValue >= _maxProgressValue;
            }
        }
        public virtual ProgressCondition ProgressCondition
        {
            get
            {
                ProgressCondition condition = new ProgressCondition();
                condition.curValue = CurProgressValue;
                condition.maxValue = _maxProgressValue;
                // Multiplying by 1.0f forces float division. For example, 3 of 10 gives 0.3
                // instead of integer 0.
                condition.percentCompleted = CurProgressValue / (1.0f * _maxProgressValue);
                return condition;
            }
        }
        protected int CurProgressValue
        {
            get
            {
                return _curProgressValue;
            }
            set
            {
                // Completion state is sampled before the write, so the check runs only while the
                // condition was still incomplete. Once complete, later writes never call the
                // callback again.
                var old = IsCompleteCondition;
                _curProgressValue = value;
                // Only the active condition carries data, so the previous-level condition never
                // writes progress back to the profile.
                if (_curParam.data != null)
                {
                    _curParam.data.Progress = _curProgressValue;
                }
                if (!old)
                {
                    CheckCompleted();
                }
            }
        }
        /// <summary>
        /// The JSON sets the target and rewards first. Saved progress is then written straight to
        /// the field, bypassing the setter, so restoring progress neither saves it again nor fires
        /// completion.
        /// </summary>
        public virtual void InitCondition(string idChallenge, JSONObject paramCondition, ParamChallengeCondition param)
        {
            ParseJSONResults(paramCondition);
            ParseJSONReward(paramCondition);
            _curParam = param;
            _idChallenge = idChallenge;
            _curProgressValue = param.progress;
            // A condition restored as already complete drops its callback, so it will not announce
            // completion a second time.
            if (IsCompleteCondition)
            {
                _curParam.onComplete = null;
            }
        }
        public virtual void InitCallback()
        {

        }

        public virtual void EndCondition()
        {

        }

        public virtual string GetDesciption(string description)
        {
            return description;
        }


        public virtual void ApplyLocalProgress()
        {
        }

        /// <summary>
        /// The callback receives the level index so the owning Challenge knows which level
        /// finished.
        /// </summary>
        protected virtual void CheckCompleted()
        {
            if (IsCompleteCondition && _curParam.onComplete != null)
            {
                _curParam.onComplete(_curParam.levelCondition);
            }
        }

        protected virtual void ParseJSONResults(JSONObject data)
        {
            if (data.ContainsKey("needResult"))
            {
                // The JSON number is truncated to int.
                _maxProgressValue = (int)data.GetNumber("needResult");
            }
        }
        private void ParseJSONReward(JSONObject data)
        {
            // Rewards are cleared first so that calling init again does not append duplicates.
            rewards.Clear();
            if (data.ContainsKey("rewards"))
            {
                JSONArray arrayRewards = data.GetArray("rewards");
                foreach (JSONValue reward in arrayRewards)
                {
                    BaseReward baseReward = new BaseReward();
                    baseReward.ParseJSONReward(reward.Obj);
                    rewards.Add(baseReward);
                }



            }
        }
        

        /// <summary>
        /// The callback is nulled before listeners are removed, so nothing raised during teardown
        /// reports completion.
        /// </summary>
        public void OnDestroy()
        {
            _curParam.onComplete = null;
            EndCondition();
        }

        /// <summary>
        /// Adds exactly the gap to the target, so progress lands on _maxProgressValue. For example,
        /// 40 of 100 adds 60. Progress above the target gives a negative gap and is set back down
        /// to the target.
        /// </summary>
        public void CompleteChallenge()
        {
            var toAdd = _maxProgressValue - CurProgressValue;
            CurProgressValue += toAdd;
        }
    }

}
