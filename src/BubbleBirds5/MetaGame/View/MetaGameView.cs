/*
 * Drives the metagame controls on the map: a button that either switches maps or queues a news
 * popup, a quests button with a badge, and a countdown label. OnEnable subscribes to global events
 * and refreshes every element, and OnDisable removes those listeners, so no handler runs while the
 * object is disabled. Button visibility is recomputed from MetaGameController and QuestController
 * whenever the metagame state changes or all quests end. The badge logic keeps one flag between
 * calls, so a collected-inventory report is followed by a one-time new-task label once the quest
 * is back in progress.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Queue;
using BubbleBirds5.Settings;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Time;
using CalveVel.Profile;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.Quest.View;
using BubbleBirds5.MetaGame.Controller;

namespace BubbleBirds5.MetaGame.View
{
    public class MetaGameView : MonoBehaviour
    {
        [SerializeField]
        private UIButton _btnNewMetaGame;

        [SerializeField]
        private UIButton _questsButton;

        [SerializeField]
        private GameObject _indicatorCompleteQuest;

        [SerializeField]
        private UILabel _indicatorLabel;

        [SerializeField]
        private UILabel _lbTimerMetaGame;

        [SerializeField]
        private UISprite _homeIcon;

        [SerializeField]
        private UISprite _metagameIcon;

        /// <summary>
        /// Set when the running quest reports its inventory collected and the badge shows the
        /// updated label. It is cleared when the badge switches to the new-task label, so that
        /// label appears once per completion.
        /// </summary>
        bool _isPreviousQuestComplete;

        private void OnEnable()
        {
            EventDelegate.Add(_btnNewMetaGame.onClick, OnClickVDNews);
            EventDelegate.Add(_questsButton.onClick, OnQuestsButtonClicked);

            GEvents.AddListener<GE_MetaGame.EndAllQuest>(OnEndAllQuest);
            GEvents.AddListener<GE_MetaGame.ChangeStateActiveMetaGame>(OnChangeActiveMeta);
            GEvents.AddListener<GE_MetaGame.ChangeStateQuest>(OnChangeStateQuest);
            GEvents.AddListener<GE_Map.BlockerUIActive>(OnChangeStateBlockUI);

            // Re-evaluates the badge on enable because block-UI and quest-state events raised
            // while the view was disabled were not received.
            OnUpdateStateIndicator(GameplaySettings.Common.IsBlockedUI);

            // The server-time listener is added only while quests remain. If all quests had
            // already ended, the timer label is set once by the UpdateTimer call below and then
            // not refreshed.
            if (!QuestController.Instance.IsEndAllQuest)
            {
                GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            }

            UpdateActiveStateBtn();
            UpdateTimer();
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_MetaGame.EndAllQuest>(OnEndAllQuest);
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            GEvents.RemoveListener<GE_MetaGame.ChangeStateActiveMetaGame>(OnChangeActiveMeta);
            GEvents.RemoveListener<GE_MetaGame.ChangeStateQuest>(OnChangeStateQuest);
            GEvents.RemoveListener<GE_Map.BlockerUIActive>(OnChangeStateBlockUI);
        }

        /// <summary>
        /// The label is written only when showing and the text differs, so hiding leaves the
        /// previous text in place. Activation is toggled only when the current hierarchy state
        /// differs from the requested one.
        /// </summary>
        public void SetActiveQuestIndicator(bool val, string label = "")
        {
            if(val && _indicatorLabel.text != label)
                _indicatorLabel.text = label;

            if(_indicatorCompleteQuest.activeInHierarchy!=val)
                NGUITools.SetActive(_indicatorCompleteQuest, val);            
        }

        /// <summary>
        /// The same button has two roles. While the metagame is active it returns to the home map.
        /// Otherwise it registers the news popup with the show queue instead of opening it
        /// directly.
        /// </summary>
        private void OnClickVDNews()
        {
            if (MetaGameController.Instance.IsMetaGameActive)
            {
                SwitchToHomeMap();
            }
            else
            {
                ShowMetagameNewsPopup();
            }
        }

        /// <summary>
        /// Called by the show queue when the "keyQueueVDNews" item is due. The data is the
        /// parameter object registered in ShowMetagameNewsPopup; the as-cast yields null for any
        /// other type.
        /// </summary>
        private void OnNeedShowVDNews(object data)
        {
            var parameter = data as CalveVel.View.Popups.PopupParameters;
            UIController.Instance.Get<MetagameNewsView>().Show(parameter);
        }

        private void OnQuestsButtonClicked()
        {
            // Opening the quest list hides the badge, and this is the only place in this class
            // that hides it.
            SetActiveQuestIndicator(false);
            UIController.Instance.Get<QuestView>().Show(null);
        }

        private void OnEndAllQuest(GE_MetaGame.EndAllQuest data)
        {
            UpdateActiveStateBtn();
        }

        private void OnChangeActiveMeta(GE_MetaGame.ChangeStateActiveMetaGame data)
        {
            UpdateActiveStateBtn();
        }

        private void OnChangeStateQuest(GE_MetaGame.ChangeStateQuest data)
        {
            OnUpdateStateIndicator(GameplaySettings.Common.IsBlockedUI);
        }

        private void OnChangeStateBlockUI(GE_Map.BlockerUIActive data)
        {
            OnUpdateStateIndicator(data.active);
        }

        /// <summary>
        /// Does nothing while the UI is blocked or no quest is running. The first branch wins while
        /// the inventory is still collected. Example: inventory collected with an empty show queue
        /// shows "Quest_Updated" and sets the flag. A later event with the quest inProgress and the
        /// inventory no longer collected shows "Quest_NewTask" and clears the flag.
        /// </summary>
        private void OnUpdateStateIndicator(bool isBlockUI)
        {
            if (QuestController.Instance.RunningQuest != null)
            {
                // The updated label also waits for the show queue to be empty, so it is not shown
                // while queued popups are pending.
                if (!isBlockUI && !ShowQueueController.Instance.IsExistQueue && QuestController.Instance.RunningQuest.IsInventoryCollected())
                {
                    _isPreviousQuestComplete = true;
                    SetActiveQuestIndicator(true, ScriptLocalization.Get("Quests/Quest_Updated"));
                }
                else if (!isBlockUI && _isPreviousQuestComplete && QuestController.Instance.RunningQuest.State == QuestState.inProgress)
                {
                    _isPreviousQuestComplete = false;
                    SetActiveQuestIndicator(true, ScriptLocalization.Get("Quests/Quest_NewTask"));
                }
            }
        }

        private void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            // Formats the metagame's remaining seconds using the minute time fragment.
            _lbTimerMetaGame.text = TimeManager.GetStringTimer(MetaGameController.Instance.RemainingTime.TotalSeconds, TimeFragment.Min);
        }

        private void UpdateActiveStateBtn()
        {
            // The quests button needs an available metagame with quests left. The metagame button
            // is shown when the metagame is either active or available.
            bool isActiveQuester = MetaGameController.Instance.IsMetaGameAvailable && !QuestController.Instance.IsEndAllQuest;
            bool isActiveVdButton = MetaGameController.Instance.IsMetaGameActive || MetaGameController.Instance.IsMetaGameAvailable;

            NGUITools.SetActive(_questsButton.gameObject, isActiveQuester);
            NGUITools.SetActive(_btnNewMetaGame.gameObject, isActiveVdButton);

            // While the metagame is active, the home icon replaces the metagame icon, matching the
            // button's switch-to-home role.
            var isMetagame = MetaGameController.Instance.IsMetaGameActive;
            UpdateMetagameIcon(isMetagame);
        }

        private void UpdateMetagameIcon(bool isMetagame)
        {
            NGUITools.SetActive(_metagameIcon.gameObject, !isMetagame);
            NGUITools.SetActive(_homeIcon.gameObject, isMetagame);
        }

        private void ShowMetagameNewsPopup()
        {
            var parameter = new MetagameNewsView.MetagameShowParameters();
            parameter.State = MetagameNewsView.StateNews.Sad;
            // Registered under a fixed key with priority 95 and the Sad news state. The queue
            // decides when OnNeedShowVDNews runs with this parameter.
            ShowQueueController.Instance.RegisterItem("keyQueueVDNews", OnNeedShowVDNews, 95, parameter);
        }

        private void SwitchToHomeMap()
        {
            MetaGameController.Instance.SwitchMetaMap();
        }
    }
}
