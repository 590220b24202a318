/*
 * Keeps the running score for a level and a match multiplier that grows by one step on each
 * LevelProceedAction that follows a scheduled update, and falls back to its base on any that does
 * not. Init creates the ScoreUtils helper and subscribes to GameEventManager's cage-break,
 * animal-free and level-proceed events, which Dispose removes again. ResetScoreManager has to run
 * before scoring, because the multiplier field starts at 0. Every score change raises ScoreChanged
 * with the new total, and cage and animal bonuses also raise their own events.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using static BubbleBirds5.Model.Game.Animal;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class ScoreManager : Singleton<ScoreManager>
    {
        public int CurrentScore { get; private set; }
        public event Action<int> ScoreChanged;
        public event Action AnimalBonusAdded;
        public event Action CageBonusAdded;
        public IScoreUtils ScoreUtils { get; private set; }
        
        /// <summary>
        /// After ResetScoreManager it stays between MatchMultiplier and MatchMultiplierMax, moving
        /// in steps of MatchMultiplierStep.
        /// </summary>
        private int _matchMultiplier;

        public override void Init()
        {
            base.Init();
            
            ScoreUtils = new ScoreUtils();

            GameEventManager.Instance.CageBreakAction += AddCageBonus;
            GameEventManager.Instance.AnimalFreeAction += AddAnimalBonus;
            GameEventManager.Instance.LevelProceedAction += ResolveScheduledUpdate;
        }
        
        public void ResetScoreManager()
        {
            CurrentScore = 0;
            _matchMultiplier = ScoreConsts.MatchMultiplier;
        }
        
        public void AddScore(int score)
        {
            CurrentScore += score;
            // Negative additions can push the total below zero, so it is clamped at 0 before
            // listeners are told.
            if (CurrentScore < 0)
            {
                CurrentScore = 0;
            }
            ScoreChanged?.Invoke(CurrentScore);
        }

        /// <summary>
        /// Set by ScheduleMatchStepUpdate and consumed by the next LevelProceedAction; scheduling
        /// again before that still counts only once.
        /// </summary>
        private bool _updateScheduled = false;
        public void ScheduleMatchStepUpdate()
        {
            if (_updateScheduled)
            {
                return;
            }
            _updateScheduled = true;
        }

        /// <summary>
        /// Runs on each LevelProceedAction. A scheduled update raises the multiplier one step, for
        /// example 30 becomes 40, while a step with nothing scheduled resets it to 10. The flag is
        /// cleared either way.
        /// </summary>
        private void ResolveScheduledUpdate()
        {
            if (_updateScheduled)
            {
                // Because the step of 10 divides the cap, the value stops exactly at 100000.
                if (_matchMultiplier < ScoreConsts.MatchMultiplierMax)
                {
                    _matchMultiplier += ScoreConsts.MatchMultiplierStep;
                }
            }
            else
            {
                _matchMultiplier = ScoreConsts.MatchMultiplier;
            }
            _updateScheduled = false;
        }

        private void AddCageBonus()
        {
            AddScore(ScoreConsts.CageBonus);
            CageBonusAdded?.Invoke();
        }

        private void AddAnimalBonus(AnimalType type)
        {
            AddScore(ScoreConsts.AnimalBonus);
            AnimalBonusAdded?.Invoke();
        }

        public void AddBossBonus()
        {
            AddScore(ScoreConsts.BossBonus);
        }

        /// <summary>
        /// Lifts a score below the one-star threshold up to that threshold plus a random extra from
        /// GameUtils' generator. For example, with a threshold of 5000 and a score of 3200 it adds
        /// 1800 plus the random part; scores at or above the threshold are left alone.
        /// </summary>
        public void AddOneStarBonus()
        {
            if(CurrentScore < LevelController.Instance.CurrentLevel.GetStarPoints(1))
                AddScore(LevelController.Instance.CurrentLevel.GetStarPoints(1) - CurrentScore + GameUtils.Instance.GetRandomGenerator().Next(102));
        }

        /// <summary>
        /// Turns the multiplier back into a 1-based count: 10 gives 1, and 40 gives (40-10)/10+1 =
        /// 4.
        /// </summary>
        public int GetMatchCount()
        {
            return (_matchMultiplier - ScoreConsts.MatchMultiplier)/ScoreConsts.MatchMultiplierStep + 1;
        }

        public int GetMatchMultiplier()
        {
            return _matchMultiplier;
        }

        /// <summary>
        /// Unsubscribes only while the event manager still exists, then drops all listeners of this
        /// manager's own events before base cleanup.
        /// </summary>
        public override void Dispose()
        {
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.CageBreakAction -= AddCageBonus;
                GameEventManager.Instance.AnimalFreeAction -= AddAnimalBonus;
                GameEventManager.Instance.LevelProceedAction -= ResolveScheduledUpdate;
            }

            ScoreChanged = null;
            AnimalBonusAdded = null;
            CageBonusAdded = null;
            
            base.Dispose();
        }
    }
}
