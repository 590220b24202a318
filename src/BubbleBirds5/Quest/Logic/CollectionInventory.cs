/*
 * Quest condition met by holding a required count of one inventory item. ParseConditionParam reads
 * the item id and count from JSON, resolves the item in the current profile and builds a single
 * goal entry. UpdateState recomputes the "have/need" text, the progress ratio and the state; while
 * enabled it runs on each count change of that item. Completing the quest consumes the required
 * count. ProcessQuestProgress hides the quest view and then shows a resource hint.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using Calvevel.Model.inventory;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using BubbleBirds5.GlobalEvents;
using UnityEngine;

namespace BubbleBirds5.Quest.Logic
{
    public sealed class CollectionInventory : ConditionBase
    {
        private ConditionParamBase _saveProgress;
        private IInventoryItem _curInventory;
        private int _needCount;

        List<GoalQuestParam> _goal = new List<GoalQuestParam>();

        public override List<GoalQuestParam> GoalsConditionData
        {
            get { return _goal; }
        }

        private int CurCountInventory {
            get {
                // An item that did not resolve counts as zero, so the condition stays in progress.
                if (_curInventory == null)
                    return 0;
                return _curInventory.Count;
            }
        }


        public override void ProcessQuestProgress()
        {
            var qv = Singleton<Controller.UIController>.Instance.Get<BubbleBirds5.Quest.View.QuestView>();
            if (qv != null)
            {
                qv.CustomHide(()=>
                {
                    // Runs after the quest view finishes hiding and reads the goal entry built in
                    // ParseConditionParam.
                    PermanentSingleton<MetaGame.Controller.MetaGameController>.Instance.RecourceHint(GoalsConditionData[0].RequiredResource);
                });
            }

            base.ProcessQuestProgress();
        }

        public override void ProcessComplete()
        {
            // Deducts the required amount once: 12 held with 10 needed leaves 2.
            if (_curInventory != null)
                _curInventory.Count -= _needCount;

            base.ProcessComplete();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The listener is registered only when the item resolved.
            if (_curInventory != null)
                _curInventory.AddCountChangeListener(OnInventoryChanged);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (_curInventory != null)
                _curInventory.RemoveCountChangeListener(OnInventoryChanged);
        }

        protected override void ParseConditionParam(JSONObject dataParam)
        {
            MetaGameConsts.InventoryItemId itemId = MetaGameConsts.InventoryItemId.Undefined;

            if (dataParam != null)
            {
                if (dataParam.ContainsKey("id"))
                {
                    itemId = Settings.GameplaySettings.MetaGameUtils.GetItemId(dataParam.GetString("id"));
                    _curInventory = PermanentSingleton<Controller.ProfileController>.Instance.Current.Inventory.GetItem(itemId);
                }

                if (dataParam.ContainsKey("count"))
                {
                    // The number is truncated to int; without a "count" key the requirement stays
                    // 0.
                    _needCount = (int)dataParam.GetNumber("count");
                }
            }

            // Each parse call appends exactly one goal. Its icon is empty when the item was not
            // found, and RequiredResource is built from the id even when it stayed Undefined.
            _goal.Add(new GoalQuestParam { GoalIconName = _curInventory == null ? string.Empty : _curInventory.Icon, GoalInfo = GetInfoGoal(), RequiredResource = Controller.Shop.RewardApplyController.ConvertInventoryToReward(itemId) });
        }

        protected override void UpdateState()
        {
            if (_goal.Count > 0)
            {
                _goal[0].GoalInfo = GetInfoGoal();
                // Example: 3 held of 5 needed gives 0.6. The ratio is not clamped, so 7 of 5 gives
                // 1.4.
                Progress = CurCountInventory / (float)(1.0f * _needCount);
            }

            // Holding exactly the needed amount already counts as completed, for example 5 of 5.
            if (CurCountInventory < _needCount)
                State = ConditionState.inProgress;
            else
                State = ConditionState.completed;
        }

        string GetInfoGoal()
        {
            return string.Format("{0}/{1}", CurCountInventory, _needCount);
        }

        void OnInventoryChanged(MetaGameConsts.InventoryItemId idInventory, int nCount)
        {
            // Recomputes only when the reported id is this condition's item.
            if (idInventory == _curInventory.Id)
            {
                UpdateState();
            }
        }
    }
}
