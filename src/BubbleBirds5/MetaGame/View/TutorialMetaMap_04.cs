/*
 * Queues a one-time map tutorial for the quest named by RUNNING_QUEST_ID while it is the running
 * quest and in progress. Registration happens on enable, when the meta game is active, or when the
 * controller raises MetamapBuildingProccessEnd, which also needs QUEST_ID to be closed. Both
 * routes use one queue key. The show queue later calls OnStartTutorial, which fills the labels,
 * hides the map quest indicator and shows the tutorial object. OnEndTutorial saves completion to
 * the profile, unhooks the process button, hides the highlight and completes the queue item.
 * Unlike the two other map tutorials, it reports no blocker event.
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
    public class TutorialMetaMap_04 : MonoBehaviour
    {
        /// <summary>
        /// Must be closed before the building-end event queues the tutorial.
        /// </summary>
        const string QUEST_ID = "Quest_ED_Q_05_launchFactory";
        /// <summary>
        /// The running quest must equal the quest with this ID, and it must be in progress.
        /// </summary>
        const string RUNNING_QUEST_ID = "Quest_ED_Q_06_plantBerries";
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
        /// Kept so OnDisable and OnEndTutorial remove the exact instances that were added.
        /// </summary>
        EventDelegate _onTapBackDelegate;

        EventDelegate _onTapBtnQuestDelegate;

        EventDelegate _onTapBtnProcessQuestDelegate;

        /// <summary>
        /// A tap runs whatever Action its field holds at that moment, and a null field makes the
        /// tap do nothing.
        /// </summary>
        Action _onTapBack;

        Action _onTapBtnQuest;

        Action _onTapBtnProcessQuest;

        /// <summary>
        /// OnEndTutorial removes the process-button hook only if this has been set.
        /// </summary>
        UIButton _btnQuestProcess;

        int _stepTutorial;

        string _keyStepAnim = "Step";
        #endregion

        #region Getter / Setter
        /// <summary>
        /// The setter can only add the strip, never remove it. The getter checks the current
        /// profile on every read.
        /// </summary>
        bool TutorialIsCompleted
        {
            set
            {
                if ( value )
                {
                    PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialMetaMap_04");
                }
            }
            get
            {
                return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialMetaMap_04");
            }
        }
        #endregion

        #region LifeCycle Methods
        void OnEnable()
        {
            // The arrow is hidden on each enable until a step shows it.
            NGUITools.SetActive(_arrowAnim, false);

            _onTapBackDelegate = new EventDelegate( OnBackClick );
            _onTapBtnQuestDelegate = new EventDelegate( OnQuestBtnClick );
            _onTapBtnProcessQuestDelegate = new EventDelegate( OnProcessQuestBtnClick );

            _btnBack.onClick.Add( _onTapBackDelegate );
            // Back and Next both invoke _onTapBack through one shared delegate.
            _btnNext.onClick.Add( _onTapBackDelegate );
            _btnQuest.onClick.Add( _onTapBtnQuestDelegate );

            if( PermanentSingleton<MetaGameController>.Instance != null )
            {
                // Unsubscribing first keeps a single subscription when OnEnable runs more than
                // once. In C#, removing an absent handler is a no-op.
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

            // The null check guards the controller lookup, and removal stops building-end
            // callbacks while disabled.
            if( PermanentSingleton<MetaGameController>.Instance != null )
            {
                PermanentSingleton<MetaGameController>.Instance.MetamapBuildingProccessEnd -= OnMetamapBuildingProccessEnd;
            }
        }
        #endregion

        #region Tutorial Methods
        /// <summary>
        /// On enable, the tutorial is registered only if it is not yet recorded, the meta game is
        /// active, and RUNNING_QUEST_ID is running in progress.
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
        /// Both entry points register under this key, which OnEndTutorial passes to CompletedItem.
        /// </summary>
        void RegisterTutorial()
        {
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialMetaMap_04", OnStartTutorial, 5 );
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
        /// The queue calls this when the tutorial's turn arrives. It sets both labels from
        /// localization keys before showing the tutorial object.
        /// </summary>
        void OnStartTutorial( object data )
        {
            _lbQuestStep1.text = I2.Loc.ScriptLocalization.Get( "Tutorial/Easter_tut41" );
            _lbQuestStep3.text = I2.Loc.ScriptLocalization.Get( "Tutorial/tutorial_buttonStart" );

            // With no MetaGameView present, the indicator step is skipped.
            MetaGameView view = Singleton<UIController>.Instance.Get<MetaGameView>();
            if( view != null )
            {
                view.SetActiveQuestIndicator( false, string.Empty );
            }
            NGUITools.SetActive( _tutorialObj, true );
            // -1 puts the animator in its starting state.
            _animTutorial.SetInteger( _keyStepAnim, -1 );
            NGUITools.SetActive( _arrowAnim, false );

            StartStep1();
        }
        
        void StartStep1()
        {
        }

        /// <summary>
        /// Completion is saved first, so neither entry point registers again.
        /// </summary>
        void OnEndTutorial()
        {
            TutorialIsCompleted = true;
            _stepTutorial = 4;
            // The animator receives 4 and then 3 later in this call, so 3 is the value that
            // remains.
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            NGUITools.SetActive( _tutorialObj, false );

            if( _btnQuestProcess != null )
            {
                _btnQuestProcess.onClick.Remove( _onTapBtnProcessQuestDelegate );
            }

            _lightObj.Hide();

            // Cleared so later process-button taps are ignored.
            _onTapBtnProcessQuest = null;

            _stepTutorial = 3;
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            // Frees the show queue to move on to its next item.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem( "keyQueueTutorialMetaMap_04" );
        }

        /// <summary>
        /// This path skips the IsMetaGameActive check but requires QUEST_ID closed as well.
        /// Example: RUNNING_QUEST_ID is running in progress and QUEST_ID is closed, so it
        /// registers. If QUEST_ID is still open, nothing happens.
        /// </summary>
        void OnMetamapBuildingProccessEnd()
        {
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
        /// The result is false when there is no running quest. Otherwise the running quest must
        /// Equal the lookup of RUNNING_QUEST_ID and be in the given state.
        /// </summary>
        bool CheckRunningQuestState( QuestState state )
        {
            var questByID = PermanentSingleton<QuestController>.Instance.GetQuestByID( RUNNING_QUEST_ID );
            var rq = PermanentSingleton<QuestController>.Instance.RunningQuest;

            bool checkState = rq != null && rq.Equals( questByID ) && rq.State == state;
            return checkState;
        }

        /// <summary>
        /// The quest must exist, since its State is read directly from the lookup.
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
