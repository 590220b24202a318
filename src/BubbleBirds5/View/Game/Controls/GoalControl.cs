/*
 * Shows the level goal as an icon with a progress label, and refreshes the display whenever the
 * goal, the maximum or the current count is assigned. Setting Goal picks the sprite and whether
 * the label is visible. The two counts only rewrite the label text, which reads the current Goal,
 * so the text format follows whatever goal is set at that moment.
 */
using System.Collections;
using BubbleBirds5.Model.Level;
using UnityEngine;

namespace BubbleBirds5.View.Game.Controls
{
	public class GoalControl : MonoBehaviour
	{
		[SerializeField] private UISprite _goalSprite;
		[SerializeField] private UILabel _goalLabel;

		private LevelGoal _goal;
		private int _maximumGoalElements;
		private int _currentGoalElements;

		public Vector3 GoalCenter
		{
			get { return _goalSprite.cachedTransform.position; }
		}

		public LevelGoal Goal
		{
			get { return _goal; }
			set
			{
				_goal = value;
				ApplyGoal();
			}
		}

		public int MaximumGoalElements
		{
			get { return _maximumGoalElements; }
			set
			{
				_maximumGoalElements = value;
				ApplyGoalProgress();
			}
		}

		public int CurerntGoalElements
		{
			get { return _currentGoalElements; }
			set
			{
				_currentGoalElements = value;
				ApplyGoalProgress();
			}
		}

		private void ApplyGoal()
		{
			// Nest and Boss goals hide the progress label; every other goal shows it.
			var showProgressLabel = !(Goal == LevelGoal.Nest || Goal == LevelGoal.Boss);
			NGUITools.SetActive(_goalLabel.cachedGameObject, showProgressLabel);

			_goalSprite.spriteName = Goal.ToString().ToLower();
			_goalSprite.MakePixelPerfect();
			// StartCoroutine cannot run on an inactive object, so the delayed second sizing pass
			// one second later happens only while the component is active and enabled.
			if (isActiveAndEnabled)
			{
				StartCoroutine(UpdateGoalSprite());
			}
			else
			{
				_goalSprite.MakePixelPerfect();
			}
		}

		IEnumerator UpdateGoalSprite()
  {
			yield return new WaitForSeconds(1.0f);
			_goalSprite.MakePixelPerfect();
		}

		private void ApplyGoalProgress()
		{
	// MaximumScore shows just the current count, e.g. 1200; other goals show current over maximum,
	// e.g. 3/10.
	_goalLabel.text = Goal == LevelGoal.MaximumScore ? string.Format("{0}", CurerntGoalElements) : string.Format("{0}/{1}", CurerntGoalElements, MaximumGoalElements);
		}
}
}
