/*
 * Aiming tutorial for level 1. Once running, it counts finished shots and shows its UI from the
 * third shot on. Its completion is kept only in a field, not in the profile, and Reset clears it
 * along with the shot count at each round start.
 */
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game.Tutorial
{
    public class TutorialAimOnLevel : GameTutorialBase
    {
        public override string IdTutorial
        {
            get
            {
                return "AimOnLevel";
            }
        }

        public override string PathForLoadUI 
        {
            get
            {
                return "AimOnLevel";
            }
        }

        public override bool IsMeetsConditionsStart
        {
            get
            {
                return BubbleBirds5.Controller.LevelController.Instance.CurrentLevel.LevelNumber == 1;
            }
        }

        /// <summary>
        /// For example, after the third EndShoot _countShoot is 3, which is at least 3, so the UI
        /// is shown. Later shots call ShowTutorial again, but the window does not show a second
        /// time.
        /// </summary>
        private int _needCountShoot = 3;
        private int _countShoot;

        private bool _isCompleteTut = false;

        public override void ResetForTest()
        {
            base.ResetForTest();
        }

        public override bool IsComplete
        {
            get
            {
                return _isCompleteTut;
            }
            // Unlike the base class, any value is stored and reported through OnChangeState.
            protected set
            {
                _isCompleteTut = value;
                OnChangeState();
            }
        }

        public override void Reset()
        {
            // Cleared before base.Reset so the tutorial can start again on the next level-1 round.
            _isCompleteTut = false;
            _countShoot = 0;
            base.Reset();
        }

        protected override void OnActiveTutorial()
        {
            base.OnActiveTutorial();
            GEvents.AddListener<GlobalEvents.GE_Game.EndShoot>(OnEndShoot);
        }

        protected override void OnDeActiveTutorial()
        {
            GEvents.RemoveListener<GlobalEvents.GE_Game.EndShoot>(OnEndShoot);

            base.OnDeActiveTutorial();
        }

        private void OnEndShoot(GlobalEvents.GE_Game.EndShoot data)
        {
            _countShoot++;
            if (_countShoot >= _needCountShoot && IsCanStart)
            {
                ShowTutorial();
            }
        }
    }
}
