#if !UNITY_EDITOR && UNITY_WEBGL
#endif

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boomlagoon.JSON;

using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;

using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.MetaGame.Controller;

using System;
using BubbleBirds5.Controller;
using CalveVel.Controller;

namespace BubbleBirds5.Quest.Logic {
    public class QuestController : CalveVel.Helpers.Singleton.PermanentSingleton<QuestController>, IQuestController {
        private Action _onComplete;

        [SerializeField]
        private List<IQuest> _allQuest = new List<IQuest>();

        private IQuest _runningQuest;

        // Properties.
        public float TotalCompleteProgress
        {
            get
            {
                float result = 0;
                for (int i = 0, length = _allQuest.Count; i < length; ++i)
                {
                    result += _allQuest[i].Progress;
                }

                return result / (1f * _allQuest.Count);
            }
        }
        public bool IsEndAllQuest
        {
            get
            {
                if (_allQuest.Count > 0)
                {
                    var lastQuest = _allQuest.Find(x => x.ID.Equals("Quest_ED_Q_13_publishCard"));
                    if (lastQuest != null && lastQuest.State == QuestState.closed)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }
        public IQuest RunningQuest
        {
            get
            {
                return _runningQuest;
            }
        }
        private IQuest FirstNoCompletedQuest {
            get {
                foreach (var quest in _allQuest) {
                    if (quest.State != QuestState.closed) {
                        return quest;
                    }
                }

                return null;
            }
        }

        private void OnEnable() {
            GEvents.AddListener<GE_MetaGame.ChangeStateActiveMetaGame>(OnChangeActiveMetaGame);
        }

        private void OnDisable() {
            GEvents.RemoveListener<GE_MetaGame.ChangeStateActiveMetaGame>(OnChangeActiveMetaGame);
        }

        // Function.
        public void Initialize(Action onComplete) {
            _onComplete = onComplete;

            PermanentSingleton<LoadingController>.Instance.Show("QuestController", "Initialize", true);
            CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Helpers.XSF.XSFHttpManager>.Instance.GetFileAsString("Quests.json", LoadResponseCallback, null);

        }

        public IQuest GetQuestByID(string questID) {
            IQuest curQuest = null;

            curQuest = _allQuest.FirstOrDefault(quest => quest.ID.Equals(questID));

            return curQuest;
        }
        public bool IsQuestCompleted(string questID) {
            var quest = GetQuestByID(questID);
            return quest != null && quest.State == QuestState.completed;
        }
        public bool IsQuestClosed(string questID) {
            var quest = GetQuestByID(questID);
            return quest != null && quest.State == QuestState.closed;
        }
        public IQuest LastCompleteQuest() {
            IQuest result = null;
            result = _allQuest.Find(quest => quest.State == QuestState.closed || quest.State == QuestState.completed);
            return result;
        }
        public int LastCompleteQuestNumber() {
            var curentQuest = RunningQuest;
            return curentQuest != null ? _allQuest.IndexOf(curentQuest) : 0;
        }
        private void LoadResponseCallback(HttpResult httpResult) {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK
                && !string.IsNullOrEmpty(httpResult.ResponseString) && httpResult.ResponseString.StartsWith("[")) {
                try {
                    var jsonData = Boomlagoon.JSON.JSONArray.Parse(httpResult.ResponseString);
                    ParseJSONQuests(jsonData);
                } catch(Exception ex) {
                    Debug.LogException(ex);
                    OnCompleteInitialize();
                }
            }
            else {
                OnCompleteInitialize();
            }
        }
        private void ParseJSONQuests(Boomlagoon.JSON.JSONArray jsonData) {
            IQuest curCondition = null;
            for (int i = 0; i < jsonData.Length; ++i) {
                var jsonQuest = jsonData[i];
                var jsonObjectQuest = jsonQuest.Obj;

                string id = string.Empty;
                int number = 0;
                string dataFilePath = string.Empty;
                curCondition = null;

                if (jsonObjectQuest.ContainsKey("id")) {
                    id = jsonObjectQuest.GetString("id");
                }
                if (jsonObjectQuest.ContainsKey("number")) {
                    number = (int)jsonObjectQuest.GetNumber("number");
                }
                if (jsonObjectQuest.ContainsKey("dataFilePath")) {
                    dataFilePath = jsonObjectQuest.GetString("dataFilePath");
                }
                if (jsonObjectQuest.ContainsKey("type")) {
                    string questType = jsonObjectQuest.GetString("type");
                    curCondition = CreateQuest(questType);
                    if (curCondition != null) {
                        Action onComplete = null;
                        if (i == jsonData.Length - 1) {
                            onComplete = OnCompleteInitialize;
                        }

                        _allQuest.Add(curCondition);
                        curCondition.Initialize(id, number, dataFilePath, PermanentSingleton<ProfileController>.Instance.Current.Quests.GetDataQuest(id), onComplete);
                    }
                }
            }

            // Only a quest made from the last entry is handed OnCompleteInitialize; with none the
            // initialization ends here.
            if (curCondition == null) {
                OnCompleteInitialize();
            }
        }

        private void OnCompleteInitialize() {
            // Подписываемся на каждый квест.
            foreach (var quest in _allQuest) {
                SubscribOnQuest(quest);
            }

            RunQuests();

            if (_onComplete != null) _onComplete();
            _onComplete = null;
            PermanentSingleton<LoadingController>.Instance.Hide("QuestController", "OnCompleteInitialize");
        }

        private void RunQuests() {
            var curRunningQuest = FirstNoCompletedQuest;
            if (PermanentSingleton<MetaGameController>.Instance.IsMetaGameAvailable 
                && !IsEndAllQuest 
                && _allQuest != null && _allQuest.Count > 0 && curRunningQuest != null 
                && !curRunningQuest.IsActive) {
                _runningQuest = curRunningQuest;
                _runningQuest.IsActive = true;
            }
        }

        private IQuest CreateQuest(string type) {
            string fullTypeQuest = string.Format("BubbleBirds5.Quest.Logic.{0}", type);
            Type customType = Type.GetType(fullTypeQuest);
            if (customType != null) {
                return Activator.CreateInstance(customType) as IQuest;
            }
            return null;
        }

        private void ClearQuests()
        {
            foreach (var quest in _allQuest)
            {
                UnsubcribFromQuest(quest);
            }

            _allQuest.Clear();
        }

        private void SubscribOnQuest(IQuest cond)
        {
            UnsubcribFromQuest(cond);

            cond.OnChangeProgress += OnUpdateProgressQuest;
            cond.OnChangeState += OnUpdateStateQuest;
        }
        private void UnsubcribFromQuest(IQuest cond)
        {
            cond.OnChangeProgress -= OnUpdateProgressQuest;
            cond.OnChangeState -= OnUpdateStateQuest;
        }

        private void OnUpdateStateQuest(IQuest curQuest) {
            if(curQuest.State == QuestState.closed || curQuest.State == QuestState.failed) {
                OnEndQuest(curQuest);
            }

            GE_MetaGame.ChangeStateQuest data = new GE_MetaGame.ChangeStateQuest();
            data.quest = curQuest;
            GEvents.Report(data);
        }
        private void OnUpdateProgressQuest(IQuest curQuest) {
            GE_MetaGame.ChangeProgressQuest data = new GE_MetaGame.ChangeProgressQuest();
            data.quest = curQuest;
            GEvents.Report(data);
        }

        private void OnEndQuest(IQuest quest) {
            if(quest != null) {
                quest.IsActive = false;
            }
            _runningQuest = null;

            if (IsEndAllQuest) {
                OnEndAllQuest();
            } else {
                RunQuests();
            }
        }

        private void OnEndAllQuest() {
            GEvents.Report(new GE_MetaGame.EndAllQuest());
        }

        private void OnChangeActiveMetaGame(GE_MetaGame.ChangeStateActiveMetaGame data) {
            RunQuests();
        }

  

        [ContextMenu("TestGiveResource")]
        void TestGiveResource() {
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Sprout, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Cocoa, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Water, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Hammer, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Lumber, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.Berries, 100);
            PermanentSingleton<ProfileController>.Instance.Current.Inventory.SetItem(MetaGameConsts.InventoryItemId.EasterEgg, 100);
        }
    }
}
