/*
 * Regular-mode result screen. Before showing, it checks the connect button and opens the
 * leaderboard for the current level when that view exists. It wires the retry and win-continue
 * buttons and caches the energy controller. The heart-losing animation plays only when lives are
 * not unlimited.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.View.PlayerLeaderboard;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    public class ResultViewSimple : ResultView
    {
        [SerializeField] private UIButton _loseRetryButton;
        [SerializeField] private UIButton _winContinueButton;
        
        private EnergyController _energy;

        public override void BeforeShow()
        {
            base.BeforeShow();
            
            CheckActiveBtnConnect();

            LeaderboardView leaderboardView = UIController.Instance.Get<LeaderboardView>();
            // When UIController has no LeaderboardView, the result screen is shown on its own.
            if(leaderboardView != null)
                leaderboardView.Show(new LeaderboardView.ViewParam
                {
                    level = _level.ID
                });
        }

        protected override void InitSpecificSettings()
        {
            UIEventListener.Get(_loseRetryButton.gameObject).onClick = RetryButtonOnClick;
            UIEventListener.Get(_winContinueButton.gameObject).onClick = go =>
            {
                // Clicks on the win button do nothing unless the win UI is showing.
                if (IsShowWinUI)
                    ContinueButtonOnClick(go);
            };
            // ShowAnims reads _energy, so InitSpecificSettings must run before it.
            _energy = PermanentSingleton<BubbleBirds5.Energy.Logic.EnergyController>.Instance;
        }
        
        protected override void UpdateState()
        {
            NGUITools.SetActive(_winContinueButton.gameObject, IsShowWinUI);
        }
        
        protected override void ShowAnims()
        {
            // With unlimited lives no heart is shown being lost.
            if(!_energy.IsUnlimLives)
                ShowHeartLosing(_energy.Energy);
        }
    }
}
