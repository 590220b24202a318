/*
 * Runs a short map tutorial for a box reward. StartTutorial stores the quest text and queues
 * OnStartTutorial in the shared ShowQueueController, which calls it later. OnStartTutorial fills
 * the step label, shows the tutorial object and goes straight into step 1. In that step a tap on
 * the back or next button goes through _onTapBack to OnEndTutorial, which hides everything and
 * reports the queue item completed. The component is registered in ServiceLocator from Awake to
 * OnDestroy, so other code can reach it to call StartTutorial; the button handlers are attached
 * only while it is enabled.
 */
using BubbleBirds5.Controller;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Queue;
using BubbleBirds5.View.Map;

using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.View.Window;


using I2.Loc;

using System;

using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.MetaGame.View
{
    public class BoxRewardTutorial : MonoBehaviour
    {
        [SerializeField]
        TutorialLightObjectMap _lightObj;

        [SerializeField]
        GameObject _tutorialObj;
        [SerializeField]
        UIButton _btnBack;
        [SerializeField]
        UIButton _btnNext;
        [SerializeField]
        UIButton _btnQuest;
        [SerializeField]
        Animator _animTutorial;
        [SerializeField]
        GameObject _arrowAnim;

        [SerializeField]
        UILabel _lbQuestStep2;

        /// <summary>
        /// Delegates are kept in fields so OnDisable can remove the same instances OnEnable added.
        /// The Action fields below are what each delegate finally calls, and each step assigns
        /// them.
        /// </summary>
        private EventDelegate _onTapBackDelegate;
        private EventDelegate _onTapBtnQuestDelegate;
        private EventDelegate _onTapBtnProcessQuestDelegate;
        private Action _onTapBack;
        private Action _onTapBtnQuest;
        private Action _onTapBtnProcessQuest;

        private UIButton _btnQuestProcess;

        private int _stepTutorial;

        private string _questData;
        /// <summary>
        /// Any {0} in this key's localized text is replaced with _questData through string.Format
        /// in OnStartTutorial.
        /// </summary>
        private const string QUEST_COMPLETE_KEY = "CommonView/MetaGameGiftOnMap";
        private const string TUTORIAL_QUEUE_MAP_BOX = "keyQueueTutorialMetaMapBoxReward";
        private const int TUTORIAL_PRIORITY = 5;
        private const int STEP_START_POS = -1;

        private string _keyStepAnim = "Step";
        private const int ANIMATION_SPEED = 5;
        private const int DEFAULT_SPEED = 1;
        private const float ANIMATION_DURATION = 0.3f;

        private void Awake()
        {
            BubbleBirds5.ServiceLocator.ServiceLocator.Register<BoxRewardTutorial>(this);
        }

        private void OnDestroy()
        {
            BubbleBirds5.ServiceLocator.ServiceLocator.Unregister<BoxRewardTutorial>();
        }

        private void OnEnable()
        {
            NGUITools.SetActive(_arrowAnim, false);
            _onTapBackDelegate = new EventDelegate(OnBackClick);
            _onTapBtnQuestDelegate = new EventDelegate(OnQuestBtnClick);
            _onTapBtnProcessQuestDelegate = new EventDelegate(OnProcessQuestBtnClick);
            // Back and Next share one delegate, so while _onTapBack points at OnEndTutorial,
            // either button ends the tutorial.
            _btnBack.onClick.Add(_onTapBackDelegate);
            _btnNext.onClick.Add(_onTapBackDelegate);
            _btnQuest.onClick.Add(_onTapBtnQuestDelegate);
        }

        private void OnDisable()
        {
            _btnNext.onClick.Remove(_onTapBackDelegate);
            _btnBack.onClick.Remove(_onTapBackDelegate);
            _btnQuest.onClick.Remove(_onTapBtnQuestDelegate);
        }

        public void StartTutorial(string questData)
        {
            _questData = questData;
            // Nothing is shown yet: the queue calls OnStartTutorial when this key's turn comes at
            // priority 5. The item stays open until OnEndTutorial reports it completed.
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem(TUTORIAL_QUEUE_MAP_BOX, OnStartTutorial, TUTORIAL_PRIORITY);
        }

        // ======================================================================
        #region Callbacks

        private void OnBackClick()
        {
            // Null until a step assigns it, so a tap before the queue starts the tutorial does
            // nothing.
            if (_onTapBack != null)
            {
                _onTapBack();
            }
        }

        private void OnQuestBtnClick()
        {
            if (_onTapBtnQuest != null)
            {
                _onTapBtnQuest();
            }
        }

        private void OnProcessQuestBtnClick()
        {
            if (_onTapBtnProcessQuest != null)
            {
                _onTapBtnProcessQuest();
            }
        }

        #endregion
        // ======================================================================
        #region Tutorial Steps

        private void OnStartTutorial(object data)
        {
            // A localized text "Gift for {0}" with quest data "3/5" becomes "Gift for 3/5".
            string translate = string.Format(ScriptLocalization.Get(QUEST_COMPLETE_KEY), _questData);
            _lbQuestStep2.text = translate;

            NGUITools.SetActive(_tutorialObj, true);
            // The animator runs at 5 times normal speed during the tutorial. OnEndTutorial sets it
            // back to 1 before its final Step changes.
            _animTutorial.speed = ANIMATION_SPEED;
            _animTutorial.SetInteger(_keyStepAnim, STEP_START_POS);
            NGUITools.SetActive(_arrowAnim, false);
            NGUITools.SetActive(_btnNext.gameObject, false);
            StartStep1();
        }

        private void StartStep1()
        {
            _stepTutorial = 0;
            _onTapBack = OnEndTutorial;
            // Shows the highlight with the normalBack preset and animation; step 1 passes 0.3 as
            // the speed, against 1 in StartStep2.
            _lightObj.Show(null, withAnim: true, speed: ANIMATION_DURATION, preset: TutorialLightObjectMap.LightPreset.normalBack);
            _animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
        }

        private void StartStep2()
        {
            _stepTutorial = 1;
            _lightObj.Show(null, withAnim: true, speed: DEFAULT_SPEED, preset: TutorialLightObjectMap.LightPreset.normalBack);
            _onTapBack = OnEndTutorial;
            _animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
            NGUITools.SetActive(_arrowAnim, false);
        }

        private void OnEndTutorial()
        {
            // Step is set to 4 together with the speed reset, then to 3 further down, so the
            // parameter holds 3 when the method returns.
            _stepTutorial = 4;
            _animTutorial.speed = DEFAULT_SPEED;
            _animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
            NGUITools.SetActive(_tutorialObj, false);
            // The process-quest delegate is detached only when a button reference exists.
            if (_btnQuestProcess != null)
            {
                _btnQuestProcess.onClick.Remove(_onTapBtnProcessQuestDelegate);
            }
            _lightObj.Hide(false);
            _onTapBtnProcessQuest = null;
            _stepTutorial = 3;
            _animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
            // Reports the queue item done; without it, the item registered in StartTutorial stays
            // open in the show queue.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem(TUTORIAL_QUEUE_MAP_BOX);

        }
        #endregion

    }
}
