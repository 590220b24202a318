/*
 * Runs a one-time tutorial that highlights the current level button on the map, for levels below
 * 60 and only while the meta game is inactive. OnEnable starts a coroutine that waits each frame
 * until the map has a current item, then checks the conditions and registers a queue item. When
 * the queue starts it, the level is locked, the light overlay fades in around it, and a coroutine
 * pins the arrow to it every frame. After the fade, the level is unlocked, its Clicked event is
 * hooked and the hint fades in. The first click unhooks, hides the overlay, stops the arrow
 * coroutine and saves completion.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.Queue;
using BubbleBirds5.View.Map.Controls;

namespace BubbleBirds5.View.Map
{

	public class TutorialLightCurLevelBtn : MonoBehaviour
	{
		
		[SerializeField]
		private TutorialLightObjectMap _lightObj = null;
		[SerializeField]
		private UIWidget _tutorialObj = null;
		[SerializeField]
		private Transform _arrow = null;
		[SerializeField]
		private MapProgressView _mapControl = null;

		private Coroutine _fixCentredArrowCorotine = null;

		#region Properties

		private bool TutorialIsCompleted
		{
			get
			{
				// The tutorial also counts as completed when
				// BuildDataSettings.GetTutorialDisableFlag() returns true, even without a profile
				// entry.
				return PermanentSingleton<ProfileController>.Instance.Current.Tutorial
					.Contains("TutorialMapStartLevelCompleted") || BuildDataSettings.GetTutorialDisableFlag();
			}
			set
			{
				if (value)
				{
					PermanentSingleton<ProfileController>.Instance.Current.Tutorial
						.AddStrip("TutorialMapStartLevelCompleted");
				}
			}
		}

		private void OnEnable()

		{
			StartCoroutine(WaitUpdateProfile());
		}

		private void OnDisable()
		{
			StopCoroutine("WaitUpdateProfile");
		}

		#endregion

		#region Logic
		
		private void StartTutorial()
		{
			if (!TutorialIsCompleted)
			{
				bool mainCondition = false;
				
				// If the current map item is not a LevelControl, mainCondition stays false. For
				// example, level 59 qualifies and level 60 does not.
				if (_mapControl.Current is LevelControl)
				{
					
					LevelControl levelControl = _mapControl.Current as LevelControl;
		
					if (levelControl.LevelNumber < 60)
					{
						mainCondition = true;
					}
				}

				// An active meta game overrides the level check.
				if (PermanentSingleton<BubbleBirds5.MetaGame.Controller.MetaGameController>.Instance.IsMetaGameActive)
				{
					mainCondition = false;
				}
				
				
				if (mainCondition)
				{
					PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTutorialStartLevel", OnStartTutorial, 5);
				}
			}
		}
		
		private void OnStartTutorial(object data)
		{
			LevelControl level = _mapControl.Current as LevelControl;
			// The level stays locked until OnShowTutorial hooks Clicked and unlocks it after the
			// fade.
			level.Locked = true;
			_lightObj.Show(OnShowTutorial, true, 1, TutorialLightObjectMap.LightPreset.normalBack);			
			// Passing true for objFromMap makes the overlay normalize its scale parent, so the
			// level keeps its on-map size while lifted.
			_lightObj.HighlightObject(_mapControl.Current.gameObject, true);
			_fixCentredArrowCorotine = StartCoroutine(FixCentredArrow());

		}

		private IEnumerator WaitUpdateProfile()
		{
			while (_mapControl.Current == null)
			{
				yield return null;
			}
			
			StartTutorial();
		}

		private void OnShowTutorial()
		{
			LevelControl level = _mapControl.Current as LevelControl;
			level.Clicked += OnClickBtnLevel;
			
			// Alpha is set to 0 before activation, so the hint fades from 0 to 1 over 0.3 seconds.
			// SetTarget ties the tween to the widget.
			_tutorialObj.alpha = 0f;
			level.Locked = false;
			NGUITools.SetActive(_tutorialObj.gameObject, true);
			
			DOTween.To(() => _tutorialObj.alpha, x=> _tutorialObj.alpha = x, 1f, 0.3f)
				.SetTarget(_tutorialObj);
			
		}

		private void OnClickBtnLevel(LevelControl curBtn)
		{
			// Unhooking first means only the first click completes the tutorial.
			curBtn.Clicked -= OnClickBtnLevel;
			HideTutorial();
			OnCompleteTutorial();
		}
		
		
		private void HideTutorial()
		{
			NGUITools.SetActive(_tutorialObj.gameObject, false);
			_lightObj.Hide();

			
			PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueTutorialStartLevel");
		}
		
		private void OnCompleteTutorial()
		{
			if (_fixCentredArrowCorotine != null)
			{
				StopCoroutine(_fixCentredArrowCorotine);
				_fixCentredArrowCorotine = null;
			}
			
			TutorialIsCompleted = true;
		}

		private IEnumerator FixCentredArrow()
		{
			// Runs every frame until OnCompleteTutorial stops it, so the arrow follows the level
			// as the map moves.
			while (true)
			{
				_arrow.transform.position = _mapControl.Current.transform.position;
				yield return null;
			}
		}
		
		#endregion

	}
}
