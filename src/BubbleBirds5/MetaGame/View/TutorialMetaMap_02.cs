/*
 * Queues a one-time map tutorial when the meta game is active, the profile has no record of it and
 * the running quest is completed. When the show queue calls OnStartTutorial, the code fills the
 * step labels, hides the map's quest indicator, shows the tutorial object with the animator at
 * step -1, and then continues through step methods. Button taps pass through fixed EventDelegates
 * to Action fields that the steps reassign, so a tap runs whatever the current step armed.
 * OnEndTutorial records completion in the profile, unhooks and hides the highlight, and reports
 * the queue item as completed under the key it was registered with.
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
    public class TutorialMetaMap_02 : MonoBehaviour
    {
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
        UILabel _lbQuestStep2;

        [SerializeField]
        UILabel _lbQuestStep3;
        #endregion

        #region Private Variables
        /// <summary>
        /// Kept in fields so OnDisable and OnEndTutorial remove the same delegate instances that
        /// were added.
        /// </summary>
        EventDelegate _onTapBackDelegate;

        EventDelegate _onTapBtnQuestDelegate;

        EventDelegate _onTapBtnProcessQuestDelegate;

        /// <summary>
        /// These Action fields hold the step each tap currently triggers. While one is null, a tap
        /// on its button does nothing.
        /// </summary>
        Action _onTapBack;

        Action _onTapBtnQuest;

        Action _onTapBtnProcessQuest;

        /// <summary>
        /// Taken from the quest view in OnCompletedShowQuest and kept so OnEndTutorial can unhook
        /// it. It stays null if no quest view was found.
        /// </summary>
        UIButton _btnQuestProcess;

        /// <summary>
        /// Value written to the animator's integer parameter named by _keyStepAnim.
        /// </summary>
        int _stepTutorial;

        string _keyStepAnim = "Step";
        #endregion

        #region Getter / Setter
        /// <summary>
        /// The setter only ever adds the strip, so assigning false leaves the saved profile
        /// unchanged. The getter reads the current profile on each access, so it reflects saved
        /// progress rather than a cached flag.
        /// </summary>
        bool TutorialIsCompleted
        {
            set
            {
                if ( value )
                {
                    PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialMetaMap_02");
                }
            }
            get
            {
                return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialMetaMap_02");
            }
        }
        #endregion
        #region LifeCycle Methods
        void OnEnable()
        {
            // The arrow starts hidden on every enable, and only DelayHighlightObject shows it
            // again.
            NGUITools.SetActive(_arrowAnim, false);
            
            _onTapBackDelegate = new EventDelegate( OnBackClick );
            _onTapBtnQuestDelegate = new EventDelegate( OnQuestBtnClick );
            _onTapBtnProcessQuestDelegate = new EventDelegate( OnProcessQuestBtnClick );

            // Back and Next share one delegate, so both buttons run whatever _onTapBack holds.
            _btnBack.onClick.Add( _onTapBackDelegate );
            _btnNext.onClick.Add( _onTapBackDelegate );
            _btnQuest.onClick.Add( _onTapBtnQuestDelegate );

            // The buttons are hooked before this call, so their handlers are in place whenever the
            // queue starts the tutorial.
            StartTutorial();
        }

        /// <summary>
        /// Only the three hooks added in OnEnable are removed here. The process-button hook is
        /// removed in OnEndTutorial.
        /// </summary>
        void OnDisable()
        {
            _btnNext.onClick.Remove( _onTapBackDelegate );
            _btnBack.onClick.Remove( _onTapBackDelegate );
            _btnQuest.onClick.Remove( _onTapBtnQuestDelegate );
        }
        #endregion

        #region Tutorial Methods
        void StartTutorial()
        {
            // The null check comes first, so State is not read when there is no running quest, and
            // the result is false.
            bool checkState = PermanentSingleton<QuestController>.Instance.RunningQuest != null && PermanentSingleton<QuestController>.Instance.RunningQuest.State == QuestState.completed;
            // All three conditions must hold: not yet recorded, meta game active, and running
            // quest completed. Otherwise nothing is registered until the next enable.
            if( !TutorialIsCompleted && PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive)
            {
                if( checkState )
                {
                    // The key registered here is the same one OnEndTutorial passes to
                    // CompletedItem.
                    PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialMetaMap_02", OnStartTutorial, 5 );
                }
            }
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
        /// Invoked by the show queue once this item's turn comes.
        /// </summary>
        void OnStartTutorial( object data )
        {
            _lbQuestStep2.text = I2.Loc.ScriptLocalization.Get( "Tutorial/Easter_tut21" );
            _lbQuestStep3.text = I2.Loc.ScriptLocalization.Get( "Tutorial/tutorial_buttonComplete" );

            // The quest indicator is hidden only when a MetaGameView is found, and a null view is
            // skipped.
            MetaGameView view = Singleton<UIController>.Instance.Get<MetaGameView>();
            if( view != null )
            {
                view.SetActiveQuestIndicator( false, string.Empty );
            }

            NGUITools.SetActive( _tutorialObj, true );
            // Step -1 puts the animator in its starting state before any step writes a positive
            // value.
            _animTutorial.SetInteger( _keyStepAnim, -1 );
            NGUITools.SetActive( _arrowAnim, false );

            StartStep2();
        }
        
        void StartStep2()
        {
        }

        /// <summary>
        /// Arms a quest-button tap to run StartStep3, highlights that button, and moves the arrow
        /// onto it before showing it.
        /// </summary>
        void DelayHighlightObject()
        {
            _onTapBtnQuest = StartStep3;
            _lightObj.HighlightObject( _btnQuest.gameObject );
            _arrowAnim.transform.position = _btnQuest.transform.position;
            NGUITools.SetActive( _arrowAnim, true );
        }

        void StartStep3()
        {
        }

        /// <summary>
        /// Sets step 3, hooks the quest view's process button so its tap ends the tutorial,
        /// highlights the quest panel and moves the arrow to that button. It then reports a
        /// BlockerUIActive event with active false. If there is no QuestView, it ends the tutorial
        /// at once so the queue item still completes.
        /// </summary>
        void OnCompletedShowQuest()
        {
            _stepTutorial = 3;

            var questView = Singleton<UIController>.Instance.Get<BubbleBirds5.Quest.View.QuestView>();
            if( questView != null )
            {
                _btnQuestProcess = questView.CurQuestView.CurButtonProcess;
                _onTapBtnProcessQuest = OnEndTutorial;
                _btnQuestProcess.onClick.Add( _onTapBtnProcessQuestDelegate ); 

                _lightObj.Show( null , true, 1f, TutorialLightObjectMap.LightPreset.normalBack);
                _lightObj.HighlightObject( questView.CurQuestView.gameObject );

                _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );
                _arrowAnim.transform.position = _btnQuestProcess.transform.position;
                
                // idSender is the full type name, e.g.
                // "BubbleBirds5.MetaGame.View.TutorialMetaMap_02".
                BlockerUIActive blockMap = new BlockerUIActive();
                blockMap.idSender = GetType().ToString();
                blockMap.active = false;
                GEvents.Report( blockMap );
            }
            else
            {
                OnEndTutorial();
            }
        }

        void OnEndTutorial()
        {

            // Completion is saved first, so StartTutorial on a later enable finds it and registers
            // nothing.
            TutorialIsCompleted = true;
            _stepTutorial = 4;
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            NGUITools.SetActive( _tutorialObj, false );

            // This is null when OnCompletedShowQuest never ran or found no quest view.
            if( _btnQuestProcess != null )
            {
                _btnQuestProcess.onClick.Remove( _onTapBtnProcessQuestDelegate );
            }

            _lightObj.Hide();

            // Disarmed so a later process-button tap does nothing.
            _onTapBtnProcessQuest = null;

            // The animator gets 4 and then 3 within this one call, so 3 is the value left in the
            // parameter.
            _stepTutorial = 3;
            _animTutorial.SetInteger( _keyStepAnim, _stepTutorial );

            // Releases the queue so items queued after this one can be shown.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem( "keyQueueTutorialMetaMap_02" );
        }
        #endregion
    }
}
