/*
 * Shows bonus-location progress on the load-out screen: which reward chest is current and how far
 * the player is towards it. The overridden UpdateState refreshes the chest icons first and then
 * the progress bar and label. Both steps read the same lazily fetched progress controller and
 * return early while it is unavailable.
 */
using BubbleBirds5.BonusLocation.Logic;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Menu
{
    public class LoadOutViewBonus : LoadOutView
    {
        [UnityEngine.SerializeField] private UIProgressBar _progressBar;
        [UnityEngine.SerializeField] private UILabel _progressLabel;
        /// <summary>
        /// Cached progress controller. It stays null until the Progress getter first finds a
        /// non-null controller on the singleton.
        /// </summary>
        private IBonusProgressController _progress;
        [UnityEngine.SerializeField] private UnityEngine.GameObject[] _chests = new UnityEngine.GameObject[3];

        private IBonusProgressController Progress
        {
            // If the singleton still returns null, nothing is cached, so the next access asks
            // again.
            get { return _progress ?? (_progress = PermanentSingleton<BonusLocationController>.Instance.Progress); }
        }

        protected override void UpdateState()
        {
            UpdateChest();
            UpdateProgressBar();
        }

        private void UpdateChest()
        {
            if (Progress == null || _chests == null) 
                return;

            // Only the chest whose index equals CurrentChestNumber is activated and every other
            // chest is hidden. Null slots are skipped. A chest number outside 0..2 hides all three
            // chests.
            for (var i = 0; i < _chests.Length; i++)
            {
                var chest = _chests[i];
                if (chest != null) 
                    NGUITools.SetActive(chest, i == Progress.CurrentChestNumber);
            }
        }

        private void UpdateProgressBar()
        {
            if (Progress == null) 
                return;

            var currentChestNumber = Progress.CurrentChestNumber;
            var currentChestProgress = Progress.GetProgressByChest(currentChestNumber);

            // The previous chest's TargetValue is added as a base, so the label counts from the
            // start of the whole track. For example, on chest 1 with a previous target of 10,
            // current value 3 and target 25, the label shows 13/25 and the bar shows 0.52.
            var previousChestValue = currentChestNumber == 0
                                  ? 0
                                  : Progress.GetProgressByChest(currentChestNumber - 1).TargetValue;

            var currentValue = currentChestProgress.CurrentValue + previousChestValue;
            var targetValue = currentChestProgress.TargetValue;
            // The float division means a TargetValue of 0 gives Infinity or NaN rather than
            // throwing.
            _progressBar.value = (float) currentValue / (float) targetValue;
            _progressLabel.text = string.Format("{0}/{1}", currentValue, targetValue);
        }
    }
}
