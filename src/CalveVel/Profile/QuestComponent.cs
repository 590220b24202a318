/*
 * Keeps the player's quests by id, read from and written to a JSON array under "QuestMetaGame".
 * GetDataQuest returns the stored quest, or creates, stores and returns an empty one, so lookups
 * can grow the set. Merge folds another component's quests in through QuestData.Merge. Clone
 * builds fresh quest and condition objects so the two components do not share them.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Calvevel.Model.inventory;
using BubbleBirds5.Events;
using UnityEngine;

namespace CalveVel.Profile
{
    public class QuestComponent : ProfileComponentBase
    {
        #region Private Field
        Action<IProfileComponent, string, object> _propertyChanged;
        Dictionary<string, QuestData> _allQuest;
        #endregion

        public QuestComponent()
        {
            ComponentType = ComponentTypeEnum.SerializibaleLocal;
            _allQuest     = new Dictionary<string, QuestData>();
        }

        #region Public Method
        public QuestData GetDataQuest(string id)
        {
            if (_allQuest.ContainsKey(id))
            {
                return _allQuest[id];
            }
            else
            {
                // Looking up an unknown id adds an empty quest with the default state and no
                // conditions, and ToJSON will then write it out.
                QuestData newQuest = new QuestData();
                newQuest.CreateEmpty(id);
                _allQuest.Add(newQuest.IdQuest, newQuest);
                return newQuest;
            }
        }

        public Dictionary<string, QuestData> GetAllQuest()
        {
            // Returns the live dictionary, not a copy, so callers can change the component's
            // contents through it.
            return _allQuest;
        }
        #endregion

        public override bool Serialize => true;

        public string SerializableName => "QuestMetaGame";

        public override ProfileComponentBase Clone()
        {
            QuestComponent result = new QuestComponent();
            // Each quest and its conditions are copied, so a merge into one component does not
            // show in the other.
            result._allQuest = new Dictionary<string, QuestData>();
            foreach (var q in _allQuest)
            {
                QuestData copy = new QuestData();
                copy.CreateEmpty(q.Value.IdQuest);
                copy.State = q.Value.State;
                foreach (var c in q.Value.CompleteConditionsParam)
                {
                    // GetConditionParam adds a new condition under each id, and its state and data
                    // are filled from the source below.
                    ConditionData cond = copy.GetConditionParam(c.Key);
                    cond.state = c.Value.state;
                    if (c.Value.data != null)
                    {
                        // The param type needs a public parameterless constructor, and its values
                        // are copied by a round trip through its own JSON.
                        cond.data = (IConditionParam)Activator.CreateInstance(c.Value.data.GetType());
                        cond.data.ParseJSON(c.Value.data.ToJSON());
                    }
                }
                result._allQuest.Add(q.Key, copy);
            }
            return result;
        }

        public override void Init(JSONObject profileObj)
        {
            // Init does not clear the dictionary, so an id already present, or repeated in the
            // array, makes Add throw.
            if(profileObj.ContainsKey(SerializableName))
            {
                JSONArray questsArr = profileObj.GetArray(SerializableName);
                foreach(var a in questsArr)
                {
                    QuestData q = new QuestData();
                    q.Init(a.Obj);
                    _allQuest.Add(q.IdQuest, q);
                }
            }
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            var other_c = other as QuestComponent;
            if(other_c != null)
            {
                foreach(var q in other_c._allQuest)
                {
                    // GetDataQuest creates an empty local quest for ids missing here, so every
                    // incoming quest is merged into a local entry. Conditions found only on the
                    // other side are then taken by reference.
                    QuestData existsQuest = GetDataQuest(q.Value.IdQuest);
                    if (existsQuest != null)
                    {
                        existsQuest.Merge(q.Value);
                    }
                    else
                    {
                        _allQuest.Add(q.Key, q.Value);
                    }
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONArray arr = new JSONArray();
            // Quests are written in the dictionary's enumeration order.
            foreach (var q in _allQuest)
            {
                arr.Add(q.Value.ToJSON());
            }
            obj.Add(SerializableName, arr);
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        public void ClearComponent()
        {
            // Afterwards GetDataQuest recreates any quest it is asked for as an empty one.
            _allQuest.Clear();
        }
    }


}
