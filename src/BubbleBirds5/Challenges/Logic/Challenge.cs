//_________________________________________________________________System
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using static BubbleBirds5.GlobalEvents.GE_Common;
//_________________________________________________________________Utils
using I2.Loc;
using UnityEngine;
//_________________________________________________________________Extern(Terceros) libreria
using Boomlagoon.JSON;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;


namespace BubbleBirds5.Challenges.Logic
{

    /// <summary>
    /// A challenge with one or more levels. It keeps the raw JSON for each level, builds the
    /// condition for the saved level as the active one and the previous level as the completed one,
    /// and moves the saved level up when a reward is claimed.
    /// </summary>
    [System.Serializable]
    public class Challenge
    {
        [System.Serializable]
        class ChallengeDataCondition
        {
            public JSONObject dataCondition;
            public string typeCondition = string.Empty;
        }

     
        [SerializeField]
        private string challengeID = string.Empty;

        [SerializeField]
        private List<ChallengeDataCondition> _allDataCondition = new List<ChallengeDataCondition>();
        /// <summary>
        /// Rebuilt by StartCurrentCondition whenever the saved level changes. It is null when the
        /// saved level is past the last configured level.
        /// </summary>
        [SerializeField]
        private BaseChallengeCondition _currentStartedCondition = null;
        /// <summary>
        /// The condition for the level before the active one, used for its description. It gets no
        /// listeners, no saved data and no callback.
        /// </summary>
        private BaseChallengeCondition _lastCompleteCondition = null;
        private string _nameIcon;
        /// <summary>
        /// ID of the last completion notification, kept so OnDestroy can cancel it. -1 means none
        /// has been sent.
        /// </summary>
        private int idLastCompleteNotification = -1;
        private ChallengeData curDataChallenge;
        public string ID
        {
            get
            {
                return challengeID;
            }
        }

        public string Title
        {
            get
            {
                return ScriptLocalization.Get($"Challenges/{ID}_title");
            }
        }


        /// <summary>
        /// Pass true to describe the level in progress and false to describe the last finished one.
        /// Either falls back to the plain localized text when that condition is null.
        /// </summary>
        public string Description(bool activeCondition)
        {
            if (activeCondition)
            {
                return _currentStartedCondition == null ? LocalizeDescription : _currentStartedCondition.GetDesciption(LocalizeDescription);
            }
            return _lastCompleteCondition == null ? LocalizeDescription : _lastCompleteCondition.GetDesciption(LocalizeDescription);
        }

        public string NameIcon
        {
            get
            {
                return _nameIcon;
            }
        }

        public BaseChallengeCondition ActiveCondition
        {
            get { return _currentStartedCondition; }
        }
        public BaseChallengeCondition CompletedCondition
        {
            get { return _lastCompleteCondition; }
        }

        public int NumberLevels
        {
            get { return _allDataCondition.Count; }
        }
        public bool IsIncremental
        {
            // A challenge counts as incremental only when it has more than one configured level.
            get { return NumberLevels > 1; }
        }
        string LocalizeDescription
        {
            get
            {
                // A null lookup result becomes empty, so GetDesciption never formats null.
                return ScriptLocalization.Get($"Challenges/{ID}_description") ?? string.Empty;
            }
        }

        /// <summary>
        /// Parsing must come first, because the ID used to fetch saved data is read from this JSON.
        /// </summary>
        public void Init(JSONObject jsonParamChallenge)
        {
            ParseJSONDataChallenge(jsonParamChallenge);


            curDataChallenge = CalveVel.Helpers.Singleton.PermanentSingleton<ProfileController>.Instance.Current.Challenges.GetDataChallenge(ID);
            StartCurrentCondition();
        }
        public void OnDestroy()
        {
            // Only the active condition has listeners and a callback, so only it needs teardown.
            if (ActiveCondition != null)
            {
                ActiveCondition.OnDestroy();
            }
            if (idLastCompleteNotification >= 0)
            {
                GE_Common.CancelNotification eventCancelNotification = new GE_Common.CancelNotification();
                eventCancelNotification.idNotification = idLastCompleteNotification;
                GEvents.Report(eventCancelNotification);
            }
        }

        /// <summary>
        /// Does nothing unless the active condition is complete. After rewards are applied, the
        /// saved level goes up and both conditions are rebuilt from the saved level and the saved
        /// Progress value.
        /// </summary>
        public void GetReward()
        {
            if (ActiveCondition != null && ActiveCondition.IsCompleteCondition)
            {
                var rewardApply = CalveVel.Helpers.Singleton.PermanentSingleton<RewardApplyController>.Instance;
                List<BaseReward> listRewards = ActiveCondition.Rewards;
                rewardApply.ApplyRewards(listRewards, new InfoApplyReward
                {
                    title = Title,
                    description = Description(true),
                    challengeId = ID,
                    challengeLevel = ActiveCondition.Level,
                    challengeNumberLevels = NumberLevels,
                });

                // Raising the level before StartCurrentCondition makes the next level the active
                // one and the level just claimed the completed one.
                curDataChallenge.Level += 1;
                StartCurrentCondition();
                GE_Challenges.ChangeStateChallenges eventChange = new GE_Challenges.ChangeStateChallenges();
                eventChange.challenge = this;
                GEvents.Report(eventChange);
            }
        }
        public string GetNameImageShare(int level)
        {
            return $"{ID}_{level}";
        }
        public void CompleteCondition() {

            if (ActiveCondition == null) return;
            ActiveCondition.CompleteChallenge();
        }

        void StartCurrentCondition()
        {
            // The previous active condition is unsubscribed before it is replaced, so it stops
            // reacting to events.
            if (_currentStartedCondition != null)
            {
                _currentStartedCondition.EndCondition();
            }
          
            _currentStartedCondition = InitCondition(curDataChallenge.Level, curDataChallenge.Progress, true);
            // For the first level the index is -1, which InitCondition rejects, so
            // _lastCompleteCondition stays null.
            _lastCompleteCondition = InitCondition(curDataChallenge.Level-1, curDataChallenge.Progress, false);
            if (_currentStartedCondition != null)
            {
                // Runs after InitCallback so that overrides such as ConditionSyncedUp can credit a
                // state that already holds.
                _currentStartedCondition.ApplyLocalProgress();
            }
        }

        BaseChallengeCondition InitCondition(int numCondition, int progress = 0, bool needActived = false)
        {
            BaseChallengeCondition baseCondition = null;
            // Indices out of range return null instead of throwing. For example, index 3 with
            // three configured levels returns null.
            if (_allDataCondition != null && numCondition >= 0 && _allDataCondition.Count > numCondition)
            {
                var dataCondition = _allDataCondition[numCondition];
                ParamChallengeCondition param = new ParamChallengeCondition();
                param.levelCondition = numCondition;
                param.progress = progress;
                // Only the active condition receives the saved data object and the completion
                // callback. The completed-level condition is used only for reading.
                if (needActived)
                {
                    param.data = curDataChallenge;
                    param.onComplete = OnCompleteCurrentCondition;
                }
                // An unknown type name yields null, and that level then behaves as if it had no
                // condition.
                baseCondition = ChallengesController.GetConditionByType(dataCondition.typeCondition);
                if (baseCondition != null)
                {
                    baseCondition.InitCondition(challengeID, dataCondition.dataCondition, param);
                    if (needActived)
                    {
                        baseCondition.InitCallback();
                    }
                }
            }


            return baseCondition;
        }

        void OnCompleteCurrentCondition(int levelCondition)
        {
            // The notification is built in the icon callback, so its ID is stored and both events
            // are reported only once the icon has been delivered.
            ChallengesController.GetIconForChallenge(_nameIcon, (Texture tx, object data) =>
            {
                GE_Common.Notification notification = new GE_Common.Notification
                {
                    icon = tx,
                    title = Title,
                    desription = Description(true),
                    onClick = ClickOnNotification,
                    reward = ActiveCondition == null || ActiveCondition.Rewards.Count == 0 ? null : ActiveCondition.Rewards[0],
                };

                // Stored before reporting so that OnDestroy can cancel this notification later.
                idLastCompleteNotification = notification.ID;

                // CompleteChallenge is reported before the Notification itself.
                GE_Challenges.CompleteChallenge eventComplete = new GE_Challenges.CompleteChallenge();
                eventComplete.challenge = this;
                GEvents.Report(eventComplete);

                GEvents.Report(notification);
            });
        }

        void ClickOnNotification()
        {
            // Opens the challenges popup on the map if the map view exists, and in game only while
            // the pause button is enabled. If both views exist, both popups open.
            if (CalveVel.Helpers.Singleton.Singleton<Controller.Map.MapViewController>.Exist)
            {
                var mapView = Singleton<Controller.Map.MapViewController>.Instance.ChallengesView;
                mapView.Show(new Challenges.UI.ChallengesPopupParams
                {
                    location = "Map.Notification",
                });
            }
            if (Singleton<GameViewController>.Exist && Singleton<GameViewController>.Instance.View.GameTopView.PauseButtonEnabled)
            {
                var gameView = Singleton<GameViewController>.Instance.ChallengesView;
                gameView.Show(new Challenges.UI.ChallengesPopupParams
                {
                    location = "Game.Notification",
                });
            }
        }

        private void ParseJSONDataChallenge(JSONObject param)
        {

            if (param.ContainsKey("idChallenge"))
            {
                challengeID = param.GetString("idChallenge");
            }
            if (param.ContainsKey("conditions"))
            {
                JSONArray allConditions = param.GetArray("conditions");
                // Entries keep their array order, so the array index is the level number. An entry
                // without typeCondition gets an empty type, which later yields no condition.
                foreach (JSONValue currentConditions in allConditions)
                {
                    string typeCondition = string.Empty;
                    JSONObject objCondtion = currentConditions.Obj;
                    if (objCondtion.ContainsKey("typeCondition"))
                    {
                        typeCondition = objCondtion.GetString("typeCondition");
                    }
                    _allDataCondition.Add(new ChallengeDataCondition()
                    {
                        typeCondition = typeCondition,
                        dataCondition = currentConditions.Obj
                    });
                }
            }
            if (param.ContainsKey("icon"))
            {
                _nameIcon = param.GetString("icon");
            }

        }
    }
}
