/*
 * Shows a one-time map tutorial when the quest named by RUNNING_QUEST_ID is running and in
 * progress. It is queued from two entry points: OnEnable, while the meta game is active, and the
 * controller's MetamapBuildingProccessEnd event, which also needs QUEST_ID to be closed. Both
 * paths call RegisterTutorial with the same queue key. When the queue calls OnStartTutorial, the
 * code fills the labels, hides the map quest indicator and shows the tutorial object. Button taps
 * pass through fixed EventDelegates to Action fields. OnEndTutorial reports the map blocker
 * inactive, records completion in the profile and releases the queue item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.View.Map;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.Queue;
using BubbleBirds5.Quest;
using BubbleBirds5.Quest.Logic;
using CalveVel.Profile;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Map;
using BubbleBirds5.MetaGame.Controller;
using Controller;

namespace BubbleBirds5.MetaGame.View
{
    public class TutorialMetaMap_03 : MonoBehaviour
    {
        /// <summary>
        /// This quest must be in the closed state before the building-end event registers the
        /// tutorial.
        /// </summary>
        const string QUEST_ID = "Quest_ED_Q_02_cocoaWater";
        /// <summary>
        /// This quest must be the controller's running quest and in progress on both entry paths.
        /// </summary>
        const string RUNNING_QUEST_ID = "Quest_ED_Q_03_factoryRepair_1";
        #region Inspector Variables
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
        UILabel _lbQuestStep1;

        [SerializeField]
        UILabel _lbQuestStep3;
        #endregion

        #region Private Variables
        /// <summary>
        /// Stored so the same instances can later be removed from the buttons.
        /// </summary>
        EventDelegate _onTapBackDelegate;

        EventDelegate _onTapBtnQuestDelegate;

        EventDelegate _onTapBtnProcessQuestDelegate;

        /// <summary>
        /// Each Action field is the step a tap currently runs, and null means the tap is ignored.
        /// </summary>
        Action _onTapBack;

        Action _onTapBtnQuest;

        Action _onTapBtnProcessQuest;

        /// <summary>
        /// The process button is unhooked in OnEndTutorial only when this field is non-null.
        /// </summary>
        UIButton _btnQuestProcess;

        int _stepTutorial;

        string _keyStepAnim = "Step";
        #endregion

        #region Getter / Setter
        /// <summary>
        /// Assigning false does nothing. Reads always go to the current profile, so completion
        /// survives across enables.
        /// </summary>
        bool TutorialIsCompleted
        {
            set
            {
                if ( value )
                {
                    PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialMetaMap_03");
                }
            }
            get
            {
                return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialMetaMap_03");
            }
        }
        #endregion
        #region LifeCycle Methods
        void OnEnable()
        {
            NGUITools.SetActive(_arrowAnim, false);

            _onTapBackDelegate = new EventDelegate( OnBackClick );
            _onTapBtnQuestDelegate = new EventDelegate( OnQuestBtnClick );
            _onTapBtnProcessQuestDelegate = new EventDelegate( OnProcessQuestBtnClick );

            _btnBack.onClick.Add( _onTapBackDelegate );
            // Next shares Back's delegate, so both buttons run _onTapBack.
            _btnNext.onClick.Add( _onTapBackDelegate );
            _btnQuest.onClick.Add( _onTapBtnQuestDelegate );

            if( PermanentSingleton<MetaGameController>.Instance != null )
            {
                // Removing the handler before adding it leaves one subscription even if OnEnable
                // runs again without OnDisable. Removing a handler that is not subscribed has no
                // effect in C#.
                PermanentSingleton<MetaGameController>.Instance.MetamapBuildingProccessEnd -= OnMetamapBuildingProccessEnd;
                PermanentSingleton<MetaGameController>.Instance.MetamapBuildingProccessEnd += OnMetamapBuildingProccessEnd;
            }
            StartTutorial();
        }

        void OnDisable()
        {
            _btnNext.onClick.Remove( _onTapBackDelegate );
            _btnBack.onClick.Remove( _onTapBackDelegate );
            _btnQuest.onClick.Remove( _onTapBtnQuestDelegate );

            if( PermanentSingleton<MetaGameController>.Instance != null )
            {
                // Unsubscribed here so the controller's event does not reach this disabled
                // component.
                PermanentSingleton<MetaGameController>.Instance.MetamapBuildingProccessEnd -= OnMetamapBuildingProccessEnd;
            }
        }
        #endregion

        #region Tutorial Methods
        /// <summary>
        /// This enable path checks the running quest and whether the meta game is active. It does
        /// not check QUEST_ID.
        /// </summary>
        void StartTutorial()
        {
            bool checkState = CheckRunningQuestState(QuestState.inProgress);
            if( !TutorialIsCompleted && PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive)
            {
                if( checkState )
                {
                    RegisterTutorial();
                }
            }
        }

        /// <summary>
        /// Shared by both entry paths. Using the same key lets OnEndTutorial complete the item
        /// whichever path registered it.
        /// </summary>
        void RegisterTutorial()
        {
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialMetaMap_03", OnStartTutorial, 5 );
        }

        void OnBackClick()
        {
            if( _onTapBack != null )
            {
                _onTapBack();
            }
        }

        void OnQuestBtnClick()
        {
            if( _onTapBtnQuest != null )
            {
                _onTapBtnQuest();
            }
        }

        void OnProcessQuestBtnClick()
        {
            if( _onTapBtnProcessQuest != null )
            {
                _onTapBtnProcessQuest();
            }
        }

        /// <summary>
        /// Called by the show queue. It sets the labels, resets the animator to step -1 and keeps
        /// the arrow hidden before StartStep1.
        /// </summary>
        void OnStartTutorial( object data )
        {
            _lbQuestStep1.text = I2.Loc.ScriptLocalization.Get( "Tutorial/Easter_tut31" );
            _lbQuestStep3.text = I2.Loc.ScriptLocalization.Get( "Tutorial/tutorial_buttonStart" );

            // The quest indicator is hidden only when the view exists.
            MetaGameView view = Singleton<UIController>.Instance.Get<MetaGameView>();
            if( view != null )
            {
                view.SetActiveQuestIndicator( false, string.Empty );
            }

            NGUITools.SetActive( _tutorialObj, true );
            _animTutorial.SetInteger( _keyStepAnim, -1 );
            NGUITools.SetActive( _arrowAnim, false );

            StartStep1();
        }

        void StartStep1()
        {
        }

        /// <summary>
        /// The blocker event is reported before anything else, with the full type name as sender
        /// and active set to false.
        /// </summary>
        void OnEndTutorial()
        {
            BlockerUIActive blockMap = new BlockerUIActive();
            blockMap.idSender = GetType().ToString();
            blockMap.active = false;
            GEvents.Report( blockMap );
            
            // Saving completion makes both StartTutorial and the building-end handler skip
            // registration from now on.
            TutorialIsCompleted = true;
            _stepTutorial = 4;
            // Step 4 is written and then replaced by 3 later in the same call, so the parameter
            // ends at 3.
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            NGUITools.SetActive( _tutorialObj, false );

            if( _btnQuestProcess != null )
            {
                _btnQuestProcess.onClick.Remove( _onTapBtnProcessQuestDelegate );
            }

            _lightObj.Hide();

            _onTapBtnProcessQuest = null;

            _stepTutorial = 3;
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            // Completes the queue item under the registration key so later items can show.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem( "keyQueueTutorialMetaMap_03" );
        }

        /// <summary>
        /// Unlike StartTutorial, this path does not check IsMetaGameActive but does need QUEST_ID
        /// closed. Example: the running quest is RUNNING_QUEST_ID in progress and QUEST_ID is
        /// closed, so it registers. If QUEST_ID is in any other state, nothing happens.
        /// </summary>
        void OnMetamapBuildingProccessEnd()
        {
            // With &&, CheckQuestState runs only when the running-quest check passes.
            bool checkState = CheckRunningQuestState(QuestState.inProgress) && CheckQuestState(QUEST_ID, QuestState.closed);
            if( !TutorialIsCompleted )
            {
                if( checkState )
                {
                    RegisterTutorial();
                }
            }
        }

        /// <summary>
        /// The result is true only if a running quest exists, it Equals the quest looked up by
        /// RUNNING_QUEST_ID, and its State matches. A null running quest gives false before Equals
        /// is called.
        /// </summary>
        bool CheckRunningQuestState( QuestState state )
        {
            var questByID = PermanentSingleton<QuestController>.Instance.GetQuestByID( RUNNING_QUEST_ID );
            var rq = PermanentSingleton<QuestController>.Instance.RunningQuest;

            bool checkState = rq != null && rq.Equals( questByID ) && rq.State == state;
            return checkState;
        }

        /// <summary>
        /// questID must name a quest the controller returns, because State is read from the lookup
        /// result without a null check.
        /// </summary>
        bool CheckQuestState( string questID, QuestState state )
        {
            var questByID = PermanentSingleton<QuestController>.Instance.GetQuestByID( questID );

            bool checkState = questByID.State == state;
            return checkState;
        }
        #endregion
    }
}
