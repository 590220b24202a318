/*
 * Shows the bonus-mode flower counter as "current/max" and plays a particle burst each time a
 * flower is added. On enable and on each StartRoundGame event it reads the maximum from the bonus
 * controller's current level and resets the count to zero. Outside bonus mode it leaves both
 * values as they were. AddFlower is the increment path, called once a flower's flight animation
 * ends.
 */
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Game.Controls
{
	public class FlowersControl : MonoBehaviour
	{
		[SerializeField] private UILabel _flowersLabel;
		[SerializeField] private Transform _icon;
		[SerializeField] private ParticleSystem _particleSystem;
		
		private int _currentValue;
		private int _maxValue;
		
		private IBonusLevelController _bonusLevelController;

		private int CurrentValue
		{
			get { return _currentValue;}
			set
			{
				_currentValue = value;
				// Every write redraws the label, so _maxValue must already hold the level total;
				// e.g. max 12 and value 3 shows "3/12".
				_flowersLabel.text = $"{_currentValue}/{_maxValue}";
			}
		}

		public Transform Icon
		{
			get { return _icon; }
		}

		public void ResetFlowers()
		{
			CurrentValue = 0;
		}

		public void AddFlower()
		{
			CurrentValue += 1;
			_particleSystem.Play(true);
		}

		private void OnEnable()
		{
			GEvents.AddListener<StartRoundGame>(OnStartNewRound);
			UpdateFlowersData();
		}

		private void OnStartNewRound(StartRoundGame e)
		{
			UpdateFlowersData();
		}
    
		private void UpdateFlowersData()
		{
			// In other game modes the label and maximum keep whatever they last held.
			if(BubbleBirds5.Settings.GameplaySettings.Game.GameMode != GameMode.bonuse)
				return;
        
			_bonusLevelController = PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.LevelProgress;
			// The maximum is set before ResetFlowers so that the reset writes the new total into
			// the label.
			_maxValue = _bonusLevelController.CurrentLevel.NumberFlower;
			ResetFlowers();
		}
	}
}
