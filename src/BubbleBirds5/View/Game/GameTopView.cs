/*
 * Runs the in-game top bar: a score counter that animates to each new score, a star progress bar
 * scaled to the level's star scores, the goal display and the settings/pause button. Assigning
 * CurrentLevel sets up the goal and the star markers and then zeroes the score. Setting Scores
 * tweens the label and the progress bar from the last score to the new one. Init must run before
 * CurrentLevel is assigned or GetTopOffset is called, because both use the boss health manager
 * that Init stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Math;
using CalveVel.Helpers.Singleton;
using DG.Tweening;
using DG.Tweening.Core;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Game.Controls;


namespace BubbleBirds5.View.Game
{
	public class GameTopView : MonoBehaviour
	{
		public event Action SettingsButtonClicked;

        /// <summary>
        /// The flag lives apart from the button, so it still holds when no button is assigned. The
        /// setter copies it onto the button, and the click handler checks it again.
        /// </summary>
        private bool _pauseButtonEnabled = true;
        public bool PauseButtonEnabled
        {
            get
            {
                return _pauseButtonEnabled;
            }
            set
            {
                _pauseButtonEnabled = value;
                if (_settingsButton != null)
                {
                    _settingsButton.isEnabled = _pauseButtonEnabled;
                }
            }
        }
        
		[SerializeField]
		private Transform _topOffset;

		[SerializeField]
		private Camera _camera;

		[SerializeField]
		private GoalControl _goalControl;

		[SerializeField]
		private StarsControl _starsControl;

		[SerializeField]
		private UILabel _scoresLabel;

		[SerializeField]
		private UIButton _settingsButton;

		[SerializeField]
		private UIWidget _levelInfoContainer;

	    private BossHealthManager _bossHealthManager;

	    private int _currentElements;
		public int CurrentElements
		{
			get
			{
				return _currentElements;
			}
			set
			{
				_currentElements = value;
				// Every change goes straight to the goal control, so the field and the displayed
				// count stay equal.
				_goalControl.CurerntGoalElements = _currentElements;
			}
		}

		private int _maximumScores;
		private int _previousScores;
		private int _scores;
		public int Scores
		{
			get
			{
				return _scores;
			}
		    set
		    {
		        // The tween starts from the last assigned score, not from the value on screen.
		        // Killing earlier tweens targeted at this object leaves only one tween driving the
		        // label.
		        _previousScores = _scores;
		        _scores = value;
		        DOTween.Kill(gameObject);
		        DOTween.To(() => 0f, OnValueUpdated, 1f, 0.5f).SetTarget(gameObject);
		    }
		}

		private Level _level;
		public Level CurrentLevel
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
				SetGoal(_level.Goal, _level.GoalElementsCount);
				// The bar's full length is 10% above the three-star score. For example, 1000
				// three-star points give a maximum of 1100, so the third star marker sits at about
				// 91% of the bar.
				_maximumScores = (int) (_level.GetStarPoints(3) * 1.1f);
				foreach(KeyValuePair<int, int> pair in _level.GetStarsPoints())
				{
					SetStarScores(pair.Key, pair.Value, _maximumScores);
				}
				NGUITools.MarkParentAsChanged(gameObject);
				// This goes through the Scores setter, so the counter animates from the previous
				// score down to 0 unless ResetScores already cleared it.
				Scores = 0;
			}
		}

		public Vector3 GoalCenter
		{
			get
			{
				return _goalControl.GoalCenter;
			}
		}

		public void Init(BossHealthManager bossHealthManager)
	    {
	       _bossHealthManager = bossHealthManager;
	       if (_settingsButton != null)
	       {
	           UIEventListener.Get(_settingsButton.gameObject).onClick = OnSettingsButtonClicked;
	       }
        }

		public void ResetScores()
		{
		    DOTween.Kill(gameObject); 
            _previousScores = 0;
			_scores = 0;
			_scoresLabel.text = (0) + string.Empty;
			_starsControl.CurrentProgress = 0;
		}		

		public float GetTopOffset()
		{
		    // While the boss progress bar is active, its own offset replaces the one taken from
		    // the top offset marker.
		    if (_bossHealthManager.IsActiveBossProgressBar)
		    {
		        return _bossHealthManager.GetTopOffset();
		    }
			return Mathf.Abs(_topOffset.localPosition.y);
		}

		private void OnValueUpdated(float value)
		{
			// The score is interpolated linearly: going from 100 to 300 at factor 0.5 shows 200.
			// The custom format puts a space before the last three digits, so 12345 shows as "12
			// 345".
			_scoresLabel.text = ((_scores - _previousScores) * value + _previousScores).ToString("### ##0");
			_starsControl.CurrentProgress = ((_scores - _previousScores) * value + _previousScores) / _maximumScores;
		}

		private void OnSettingsButtonClicked(GameObject obj)
			{
            if (PauseButtonEnabled)
            {
                PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
                if (SettingsButtonClicked != null)
                {
                    SettingsButtonClicked();
                }
            }
        }

	    private void SetStarScores(int stars, int scores, int maximum)
		{
			_starsControl.SetStarPercent(stars, scores / (float) maximum);
		}

		private void SetGoal(LevelGoal goal, int maximum = 0)
		{
		    _goalControl.Goal = goal;
		    _goalControl.MaximumGoalElements = maximum;

            // Boss levels start the goal count at the maximum, hide the level info and show the
            // boss bar. Other goals start at 0 and show the level info.
            if (goal == LevelGoal.Boss)
			{
			    _goalControl.CurerntGoalElements = maximum;
			    NGUITools.SetActive(_levelInfoContainer.gameObject, false);
			    _bossHealthManager.SetActiveBossProgress(true);
			}
            else
            {
                _bossHealthManager.SetActiveBossProgress(false);
                _goalControl.CurerntGoalElements = 0;
                NGUITools.SetActive(_levelInfoContainer.gameObject, true);
            }
            // The chosen start count is routed back through CurrentElements so the backing field
            // matches the goal control.
            CurrentElements = _goalControl.CurerntGoalElements;
        }
	}
}
