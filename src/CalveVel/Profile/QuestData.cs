/*
 * Holds one quest's id, its state and a map of completion conditions, each with a state and an
 * optional parameter object, read from and written to JSON. States are stored as strings, and the
 * two static tables turn them back into enums; any unknown text falls back to none. Merge only
 * moves states toward higher enum values and merges conditions by id. GetConditionParam creates
 * missing conditions when they are asked for.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Boomlagoon.JSON;
using BubbleBirds5.Serialize;
using UnityEngine;

namespace CalveVel.Profile
{
    
    public class ConditionData
    {
        public ConditionState state;
        public IConditionParam data;

        public ConditionData()
        {

        }
        /// <summary>
        /// Keeps the higher state by enum value. Merge is called on this condition's data without a
        /// check, so that data must not be null.
        /// </summary>
        public void Merg(ConditionData otherCond)
        {
            if (state < otherCond.state)
            {
                state = otherCond.state;
            }
            data.Merge(otherCond.data);
        }

        /// <summary>
        /// Overwrites the state even when it is lower, and replaces the data values by a JSON round
        /// trip. Both data objects must be non-null.
        /// </summary>
        public void Update(ConditionData otherCond)
        {
            state = otherCond.state;
            data.ParseJSON(otherCond.data.ToJSON());
        }
    }

    public class QuestData : ISerialize
    {
        #region Private Properties
        string _IdQuest = string.Empty;
        QuestState _State;
        Dictionary<string, ConditionData> _completeConditionsParam = new Dictionary<string, ConditionData>();
        int _level;
        #endregion

        /// <summary>
        /// ToJSON writes the enum ToString names, so a state reads back only if its name matches
        /// one of these keys exactly.
        /// </summary>
        static Dictionary<string, ConditionState> _stateConditionComparison = new Dictionary<string, ConditionState>
        {
            {"none",ConditionState.none },
            {"inProgress",ConditionState.inProgress },
            {"completed",ConditionState.completed }
        };

        static Dictionary<string, QuestState> _stateQuestComparison = new Dictionary<string, QuestState>
        {
            {"none", QuestState.none },
            {"inProgress", QuestState.inProgress },
            {"completed", QuestState.completed },
            {"closed", QuestState.closed },
            {"failed", QuestState.failed }
        };

        #region Public Properties
        public string IdQuest => _IdQuest;
        public QuestState State
        {
            get{ return _State;}
            set {
                _State = value;
            }
        }

        public Dictionary<string, ConditionData> CompleteConditionsParam => _completeConditionsParam;
        #endregion

        #region Public Method
        /// <summary>
        /// A missing id gets a new, stored condition with null data and the default state.
        /// </summary>
        public ConditionData GetConditionParam(string conditionId)
        {
            if(_completeConditionsParam.ContainsKey(conditionId))
            {
                return _completeConditionsParam[conditionId];
            }
            else
            {
                ConditionData newCond = new ConditionData();
                _completeConditionsParam.Add(conditionId, newCond);
                return newCond;
            }
        }

        /// <summary>
        /// Only sets the id and level; the state and any existing conditions are left as they are.
        /// </summary>
        public void CreateEmpty(string id)
        {
            _IdQuest = id;
            _level = 0;
        }

        public void Init(JSONObject data)
        {
            // Conditions are cleared, but the id and state keep their old values when their keys
            // are missing.
            _completeConditionsParam.Clear();
            if (data.ContainsKey("id"))
            {
                _IdQuest = data.GetString("id");
            }
            if (data.ContainsKey("state"))
            {
                _State = ConvertStateQuest(data.GetString("state"));
            }
            if (data.ContainsKey("completeConditions"))
            {
                JSONArray compCondar = data.GetArray("completeConditions");
                foreach (var v in compCondar)
                {
                    JSONObject obj = v.Obj;
                    // A condition without an id is stored under the empty string, and a second
                    // such condition makes Add throw.
                    string idCond = string.Empty;
                    ConditionData cond = new ConditionData();
                    if (obj.ContainsKey("id"))
                    {
                        idCond = obj["id"].Str;
                    }
                    if (obj.ContainsKey("data"))
                    {
                        // The data is always read as DefaultConditionParam, whatever type wrote
                        // it.
                        var condParamData = new DefaultConditionParam();
                        condParamData.ParseJSON(obj["data"].Obj);
                        cond.data = condParamData;
                    }
                    if (obj.ContainsKey("state"))
                    {
                        cond.state = ConvertStateCondition(obj["state"].Str);
                    }

                    _completeConditionsParam.Add(idCond, cond);
                }
            }
        }

        public void Merge(QuestData otherData)
        {
            if (IdQuest.Equals(otherData.IdQuest))
            {
                // Compares the underlying enum values, so the state only ever moves to a higher
                // one.
                var resState = State < otherData.State;
                if (resState)
                {
                    this.State = otherData.State;
                }

                foreach (var c in otherData._completeConditionsParam)
                {
                    if (this._completeConditionsParam.ContainsKey(c.Key))
                    {
                        _completeConditionsParam[c.Key].Merg(c.Value);
                    }
                    else
                    {
                        // Conditions missing here are added as the same objects, so they are
                        // shared with otherData.
                        _completeConditionsParam.Add(c.Key, c.Value);
                    }
                }

            }
            else
            {
                UnityEngine.Debug.LogError("error merg challenges");
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject();
            obj.Add("id", IdQuest);
            obj.Add("state", State.ToString());

            JSONArray arr = new JSONArray();
            foreach (var c in _completeConditionsParam)
            {
                JSONObject objCond = new JSONObject();
                objCond.Add("id", c.Key);
                objCond.Add("state", c.Value.state.ToString());
                // Null data is written as an empty object, which Init reads back as a
                // DefaultConditionParam rather than null.
                objCond.Add("data", c.Value.data == null ? new JSONObject() : (JSONValue)c.Value.data.ToJSON());
                arr.Add(objCond);
            }
            obj.Add("completeConditions", arr);
            return obj;
        }
        #endregion

        #region Private Method

        ConditionState ConvertStateCondition(string stateStr)
        {
            if (_stateConditionComparison.ContainsKey(stateStr))
            {
                return _stateConditionComparison[stateStr];
            }
            // Unknown or differently cased text becomes none, so "Completed" reads as none.
            return ConditionState.none;
        }

        QuestState ConvertStateQuest(string stateStr)
        {
            if (_stateQuestComparison.ContainsKey(stateStr))
            {
                return _stateQuestComparison[stateStr];
            }
            return QuestState.none;
        }
        #endregion
    }

}
