#if !UNITY_EDITOR && UNITY_WEBGL
#endif

using System.Collections.Generic;

using BubbleBirds5.Controller;
using BubbleBirds5.Quest.View;
using BubbleBirds5.Settings;

using Facebook.Unity;

using UnityEngine;

using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;

using Boomlagoon.JSON;


namespace BubbleBirds5.Quest.Logic { 
    public sealed class ConditionShareFb : ConditionBase {
        private string _title;
        private string _description;
        private string _imageUrl;
        private bool _cardPosted;
        private List<GoalQuestParam> _goalsConditionData = new List<GoalQuestParam>();

        public ConditionShareFb() : base() {

        }

        public override List<GoalQuestParam> GoalsConditionData { get { return _goalsConditionData; } }

        protected override void ParseConditionParam(JSONObject dataParam) {
            if (dataParam != null) {
                if (dataParam.ContainsKey("title")) {
                    _title = dataParam.GetString("title");
                }
                if (dataParam.ContainsKey("description")) {
                    _description = dataParam.GetString("description");
                }
                if (dataParam.ContainsKey("image")) {
                    _imageUrl = dataParam.GetString("image");
                }
            }

            _goalsConditionData.Add(new GoalQuestParam() {
                ButtonType = RequiredQuestBtnType.shareFB,
            });
        }

        protected override void UpdateState() {
            State = _cardPosted ? ConditionState.completed : ConditionState.inProgress;
        }

        public override void ProcessQuestProgress() {
            var questView = Singleton<UIController>.Instance.Get<QuestView>();
            if (questView != null) {
                questView.CustomHide(() => {
                    PermanentSingleton<FBManager>.Instance.ShareLink(GameplaySettings.Share.UrlRedirect, _title, _description, _imageUrl, ShareCallback, $"Metagame quest {ID}");
                });
            }

            base.ProcessQuestProgress();
        }


        private void ShareCallback(IShareResult result) {
            _cardPosted = (result != null && !result.Cancelled);
            UpdateState();
        }
    }
}
