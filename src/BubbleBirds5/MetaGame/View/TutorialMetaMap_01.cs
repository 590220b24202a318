/*
 * Runs a one-time meta-map tutorial that fills its step labels, highlights the quest button and
 * then the current quest's process button, and records completion in the player profile. OnEnable
 * wires the back, next and quest buttons to relay methods, which call swappable Action fields, so
 * each step sets what a tap does by reassigning those fields. The tutorial is not shown directly:
 * StartTutorial registers an item with ShowQueueController, which later calls OnStartTutorial.
 * OnEndTutorial removes its button hook, hides the light overlay and reports the same queue key as
 * completed.
 */
using System;
using BubbleBirds5.Controller;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Map;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.Quest.View;
using BubbleBirds5.Queue;
using BubbleBirds5.View.Map;

namespace BubbleBirds5.MetaGame.View
{
	public class TutorialMetaMap_01 : MonoBehaviour
	{
		[SerializeField]	
		private TutorialLightObjectMap _lightObj = null;
		[SerializeField]
		private GameObject _tutorialObj = null;
		[SerializeField]
		private UIButton _btnBack = null;
		[SerializeField]
		private UIButton _btnNext = null;
		[SerializeField]
		private UIButton _btnQuest = null;
		[SerializeField]
		private Animator _animTutorial = null;

		[SerializeField] 
		private GameObject _arrowAnim = null;
		
		#region V_2.1.4

		[SerializeField]
		private UILabel _lbQuestStep1 = null;

		[SerializeField] 
		private UILabel _lbQuestStep2 = null;

		[SerializeField] 
		private UILabel _lbQuestStep3 = null;
		#endregion
		
		/// <summary>
		/// The wrappers are kept in fields so OnDisable removes the exact instances that OnEnable
		/// added.
		/// </summary>
		private EventDelegate _onTapBackDelegate;
		private EventDelegate _onTapBtnQuestDelegate;
		private EventDelegate _onTapBtnProcessQuestDelegate;
		
		
		/// <summary>
		/// These hold the current step's handler. The relay methods check them for null, so a tap
		/// before a step assigns a handler does nothing.
		/// </summary>
		private Action _onTapBack;
		private Action _onTapBtnQuest;
		private Action _onTapBtnProcessQuest;

		private UIButton _btnQuestProcess;
		
		private int _stepTutorial = 0;

		/// <summary>
		/// Name of the Animator integer parameter. It is set to -1 at start and to later step
		/// numbers (3, 4) afterwards.
		/// </summary>
		private string _keyStepAnim = "Step";


		#region Properties

		/// <summary>
		/// Completion is stored as a string entry in the profile's Tutorial collection. The setter
		/// only adds, so assigning false leaves the flag unchanged.
		/// </summary>
		private bool TutorialIsCompleted
		{
			get
			{
				return PermanentSingleton<ProfileController>.Instance.Current.Tutorial.Contains("TutorialMetaMap_01");
			}
			set
			{
				if (value)
				{
					PermanentSingleton<ProfileController>.Instance.Current.Tutorial.AddStrip("TutorialMetaMap_01");
				}
			}
		}
		
		private void OnEnable()
		{
			NGUITools.SetActive(_arrowAnim, false);

			_onTapBackDelegate = new EventDelegate(OnBackClick);
			
			_onTapBtnQuestDelegate = new EventDelegate(OnQuestBtnClick);
			
			_onTapBtnProcessQuestDelegate = new EventDelegate(OnProcessQuestBtnClick);

			_btnBack.onClick.Add(_onTapBackDelegate);
			// Back and next share one delegate, so both run whatever _onTapBack currently holds.
			_btnNext.onClick.Add(_onTapBackDelegate);
			_btnQuest.onClick.Add(_onTapBtnQuestDelegate);
			
			// This runs on every enable. The completion check inside keeps a finished tutorial
			// from being queued again.
			StartTutorial();
		}
		
		private void OnDisable()
		{
			_btnNext.onClick.Remove(_onTapBackDelegate);
			_btnBack.onClick.Remove(_onTapBackDelegate);
			_btnQuest.onClick.Remove(_onTapBtnQuestDelegate);
		}

		#endregion

		#region Logic
		
		private void StartTutorial()
		{
			// True only when a running quest exists and its state is completed. In that case the
			// tutorial is not queued.
			bool isAlwaysRunningQuest =
				(PermanentSingleton<QuestController>.Instance.RunningQuest != null &&
				 PermanentSingleton<QuestController>.Instance.RunningQuest.State ==
				 CalveVel.Profile.QuestState.completed);
			
			if (!TutorialIsCompleted && PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive
			                         && !isAlwaysRunningQuest
			   )
			{
				// This key must match the string passed to CompletedItem in OnEndTutorial,
				// including the trailing space, or the queue item is never reported as done.
				PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialMetaMap_01 ", OnStartTutorial, 4);
			}
		}
		
		void OnBackClick()
		{
			if (_onTapBack != null)
			{
				_onTapBack();
			}
		}
		
		void OnQuestBtnClick()
		{
			if (_onTapBtnQuest != null)
			{
				_onTapBtnQuest();
			}
		}

		void OnProcessQuestBtnClick()
		{
			if (_onTapBtnProcessQuest != null)
			{
				_onTapBtnProcessQuest();
			}
		}

		private void OnStartTutorial(object data)
		{
			// The labels are localized each time the tutorial starts, so they follow the current
			// language.
			_lbQuestStep1.text = ScriptLocalization.Get("Tutorial/Easter_tut11");
			_lbQuestStep2.text = ScriptLocalization.Get("Tutorial/Easter_tut12");
			_lbQuestStep3.text = ScriptLocalization.Get("Tutorial/tutorial_buttonStart");
			
			var metaUi = Singleton<UIController>.Instance.Get<MetaGameView>();
			if (metaUi != null)
			{
				// Hides the meta view's quest indicator while the tutorial runs. This is skipped
				// if the view is not found.
				metaUi.SetActiveQuestIndicator(false, string.Empty);
			}

			NGUITools.SetActive(_tutorialObj, true);
			_animTutorial.SetInteger(_keyStepAnim, -1);
			NGUITools.SetActive(_arrowAnim, false);
			StartStep1();
		}


		private void StartStep1()
		{
		}
		
		private void StartStep2()
		{
		}
		
		private void DelayHighlightObject()
		{
			// From here, a tap on the quest button goes through OnQuestBtnClick to StartStep3.
			_onTapBtnQuest = StartStep3;
			
			_lightObj.HighlightObject(_btnQuest.gameObject, false);

			// The arrow is moved to the quest button's world position before it is shown, so it
			// never appears at a stale spot.
			_arrowAnim.transform.position = _btnQuest.transform.position;
			NGUITools.SetActive(_arrowAnim, true);
		}		


		private void StartStep3()
		{
		}
		

		private void OnCompletedShowQuest()
		{
			_stepTutorial = 3;
			var questView = Singleton<UIController>.Instance.Get<QuestView> ();

			if (questView != null)
			{
				// The process button comes from the open quest view. The delegate added here is
				// removed again in OnEndTutorial.
				_btnQuestProcess = questView.CurQuestView.CurButtonProcess;
				_onTapBtnProcessQuest = OnEndTutorial;
				_btnQuestProcess.onClick.Add(_onTapBtnProcessQuestDelegate);
				_lightObj.Show(null, true, 1f, TutorialLightObjectMap.LightPreset.normalBack);			
				_lightObj.HighlightObject(questView.CurQuestView.gameObject, false);
				_animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
			
				_arrowAnim.transform.position = _btnQuestProcess.transform.position;

				// Reports BlockerUIActive with active false, using this component's type name as
				// the sender id.
				BubbleBirds5.GlobalEvents.GE_Map.BlockerUIActive uiActive = new BubbleBirds5.GlobalEvents.GE_Map.BlockerUIActive();
				uiActive.idSender = this.GetType().ToString();
				uiActive.active = false;
				GEvents.Report(uiActive);
			}
			else
			{
				// Without a quest view, the tutorial ends at once, so completion is still saved
				// and the queue item still reported.
				OnEndTutorial();
			}
		}

		private void OnEndTutorial()
		{
			TutorialIsCompleted = true;
			_stepTutorial = 4;
			_animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
			
			NGUITools.SetActive(_tutorialObj, false);
			
			// A null check is needed because OnEndTutorial can be reached from the else branch of
			// OnCompletedShowQuest before any process button was stored.
			if (_btnQuestProcess != null)
			{
				_btnQuestProcess.onClick.Remove(_onTapBtnProcessQuestDelegate);
			}

			_lightObj.Hide();
			_onTapBtnProcessQuest = null;

			_stepTutorial = 3;
			_animTutorial.SetInteger(_keyStepAnim, _stepTutorial);
			
			PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueTutorialMetaMap_01 ");
		}
		
		#endregion
	}
}
