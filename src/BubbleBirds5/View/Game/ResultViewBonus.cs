/*
 * Bonus-mode result screen. It wires the lose retry, lose continue and win continue buttons and
 * hides the best-score label. The win continue button is shown only while the win UI is showing.
 * The heart-losing animation uses the bonus energy value, and level names come from the bonus
 * level data.
 */
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Shop;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
	public class ResultViewBonus : ResultView
	{
		[SerializeField] private UIButton _loseRetryButton;
		[SerializeField] private UIButton _loseContinueButton;
		[SerializeField] private UIButton _winContinueButton;
		private IBonusEnergyController _energy;
		
		private IBonusEnergyController Energy
		{
			// Resolved on first use and cached; a null result is looked up again on the next
			// access.
			get { return _energy ?? (_energy = PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.Energy); }
		}

		protected override void InitSpecificSettings()
		{
			UIEventListener.Get(_loseRetryButton.gameObject).onClick = RetryButtonOnClick;
			UIEventListener.Get(_loseContinueButton.gameObject).onClick = AdsButtonOnClick;
			// Clicks on the win button do nothing unless the win UI is showing.
			UIEventListener.Get(_winContinueButton.gameObject).onClick = go =>
			{
				if (IsShowWinUI)
					ContinueButtonOnClick(go);
			};

			NGUITools.SetActive(_bestLabel.gameObject, false);
		}
		
		protected override void UpdateState()
		{
			NGUITools.SetActive(_winContinueButton.gameObject, IsShowWinUI);
		}
		
		protected override void ShowAnims()
		{
			// Without bonus energy the heart animation is skipped.
			if(Energy != null)
				ShowHeartLosing(Energy.CurrentValue);
		}

		protected override string GetLevelName(Level level, int levelNumber)
		{
			// The name is looked up by levelNumber in the bonus level progress.
			return PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.LevelProgress.GetLevelDataByOrder(levelNumber).LevelName;
		}
	}
}
