/*
 * Shows one quest's title, description, icon, goal and action buttons, and keeps them current by
 * listening to the quest's state and progress events. Initialize fills the labels and picks the
 * icon whose id matches. It then runs the progress handler, which refreshes goal data and picks a
 * button type, before the state handler, which shows buttons according to that type, and only then
 * subscribes. Button clicks forward to the quest's progress or completion processing, and
 * OnDestroy removes the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Quest.Logic;
using CalveVel.Profile;

namespace BubbleBirds5.Quest.View
{
	public class QuestItemView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _lbTitle;

		[SerializeField]
		private UILabel _lbDescription;

		[SerializeField]
		private UISprite _goalIcon;

		[SerializeField]
		private UILabel _goalInfo;

		[SerializeField]
		private UIButton _btnGo;

		[SerializeField]
		private UIButton _btnShare;


		[SerializeField]
		private UIButton _btnCompleted;

		[SerializeField]
		private List<ItemIconQuest> _iconData = new List<ItemIconQuest>();

		private IQuest _curQuest;
		private RequiredQuestBtnType _curBtnProgressType;

		/// <summary>
		/// Gives the Go button while in progress and the Completed button once completed; for any
		/// other state, or with no quest, it gives null.
		/// </summary>
		public UIButton CurButtonProcess
		{
			get
			{
				if(_curQuest != null)
				{
					switch(_curQuest.State)
					{
						case QuestState.inProgress:
							return _btnGo;
						case QuestState.completed:
							return _btnCompleted;
					}
				}

				return null;
			}
		}

		private void Awake()
		{
			_btnGo.onClick.Add(new EventDelegate(OnBtnGoClick));
			// The share button uses the same handler as Go, so both call ProcessQuestProgress.
			_btnShare.onClick.Add(new EventDelegate(OnBtnGoClick));
			_btnCompleted.onClick.Add(new EventDelegate(OnBtnCompletedClick));
		}

		public void Initialize(IQuest quest)
		{
			if(quest != null) 
			{
				_curQuest = quest;

				_lbTitle.text = quest.Title;
				_lbDescription.text = quest.Description;
				SetIcon (quest.ID);
				OnQuestChangeProgress (quest);
				OnQuestChangeState (quest);
				SubscribeOnQuest();
			}
		}

		void OnDestroy()
		{
			UnsubscribeFromQuest();
		}

		private void UpdateGoalCondition()
		{
			SetGoalQuestData (_curQuest.GetCurrentGoalsParams ());
		}

		private void SetIcon(string idQuest)
		{
			if (_iconData != null) {
				// Each icon is shown only if its idQuest equals the quest id; if none matches, all
				// icons end up hidden.
				for (int i = 0; i < _iconData.Count; i++) {
					if (_iconData [i] != null) {

						bool isCurrent = _iconData [i].idQuest.Equals (idQuest);
						_iconData [i].IsActive = isCurrent; 
					}
				}
			}
		}

		private void SetGoalQuestData(List<GoalQuestParam> goalData)
		{
			// Both goal widgets are hidden first, so with an empty goal list they stay hidden and
			// the button type keeps its previous value.
			NGUITools.SetActive (_goalIcon.gameObject, false);
			NGUITools.SetActive (_goalInfo.gameObject, false);

			if (goalData.Count > 0) {

				// Every goal writes to the same icon and label, so with several goals the last one
				// that has an icon name or info text is what shows.
				foreach (GoalQuestParam v in goalData) {
					SetGoalQuest (v);
				}
					
				SetProgressBtnState(goalData);
			}
		
		}

		private void SetProgressBtnState(List<GoalQuestParam> goalData)
		{
			// The first goal whose button type is not none decides; if no goal has one, the type
			// resets to none.
			RequiredQuestBtnType btnType = RequiredQuestBtnType.none;
			foreach (GoalQuestParam v in goalData) {
				
				if (v.ButtonType != RequiredQuestBtnType.none)
				{
					btnType = v.ButtonType;
					break;
				}
			}
			
			_curBtnProgressType = btnType;
		}

		private void SetGoalQuest(GoalQuestParam goalData)
		{

			// goal icon
			if (!string.IsNullOrEmpty (goalData.GoalIconName)) {
				_goalIcon.spriteName = goalData.GoalIconName;
				NGUITools.SetActive (_goalIcon.gameObject, true);			
			}

			//goal info
			if (!string.IsNullOrEmpty (goalData.GoalInfo)) {
				_goalInfo.text = goalData.GoalInfo;
				NGUITools.SetActive (_goalInfo.gameObject, true);
			}

		}

		private void SetQuestProcessButton(RequiredQuestBtnType type = RequiredQuestBtnType.none)
		{
			// A completed quest keeps Go and Share hidden as UpdateStateQuest left them. Otherwise
			// type none shows Go, shareFB shows Share, and any other type shows neither.
			if (_curQuest.State != QuestState.completed) {
				NGUITools.SetActive (_btnGo.gameObject, type == RequiredQuestBtnType.none);
				NGUITools.SetActive (_btnShare.gameObject, type == RequiredQuestBtnType.shareFB);
			}
		}

		private void UpdateStateQuest()
		{
			// All three buttons start hidden. Completed is turned on only in the completed state,
			// and Go or Share may then be turned on for any state that is not completed, including
			// states other than inProgress.
			NGUITools.SetActive(_btnGo.gameObject, false);
			NGUITools.SetActive(_btnCompleted.gameObject, false);
			NGUITools.SetActive(_btnShare.gameObject, false);
			
			switch(_curQuest.State)
			{
				case QuestState.inProgress:
					break;
				case QuestState.completed:
					NGUITools.SetActive(_btnCompleted.gameObject, true);
					break;
				default:
					break;
			}

			SetQuestProcessButton (_curBtnProgressType);

		}
			

		private void SubscribeOnQuest()
		{
			UnsubscribeFromQuest();
			if(_curQuest != null)
			{
				_curQuest.OnChangeState += OnQuestChangeState;
				_curQuest.OnChangeProgress += OnQuestChangeProgress;
			}
		}

		private void UnsubscribeFromQuest()
		{
			if(_curQuest != null)
			{
				_curQuest.OnChangeState -= OnQuestChangeState;
				_curQuest.OnChangeProgress -= OnQuestChangeProgress;
			}
		}

		private void OnBtnGoClick()
		{
			_curQuest.ProcessQuestProgress();
		}

		private void OnBtnCompletedClick()
		{
			_curQuest.ProcessQuestComplete();
		}

		private void OnQuestChangeState(IQuest quest)
		{
			UpdateStateQuest();
		}
			

		private void OnQuestChangeProgress(IQuest quest)
		{
			UpdateGoalCondition();

		}
	}
}
