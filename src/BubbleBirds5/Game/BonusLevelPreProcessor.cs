/*
 * Turns plain color birds on a bonus level's board into flowers before play, once for each flower
 * the current bonus level asks for. Each pass picks a random ColorBird that has no modifiers and
 * replaces it in place with a Flower of the same color and center. If no such bird is found, the
 * method returns early.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Push level board to current real situation
    /// </summary>
    public class BonusLevelPreProcessor : LevelPreProcessor
    {
        public BonusLevelPreProcessor(Level level) :
            base(level)
        {

        }

        protected override void UpdateBoard()
        {
            for (int i = 0; i < PermanentSingleton<BonusLocationController>.Instance.LevelProgress.CurrentLevel.NumberFlower; i++)
            {
                // The board is read again on every pass, so the search and the index below include
                // the replacement made in the previous pass.
                List<IGameBoardElement> gameElements = Level.Board.GetElements().ToList();
                List<IGameBoardElement> birds = gameElements.FindAll(
                    e => e is ColorBird
                         && (e.Modifiers == null || e.Modifiers.Count == 0));

                if (birds.Count == 0)
                    return;

                IGameBoardElement randomBird = birds.GetRandomItem();
                // UpdateElement finds the slot to replace by its position in this same snapshot.
                int randomBirdIndex = gameElements.IndexOf(randomBird);
                ColorBird bird = randomBird as ColorBird;
                Level.Board.UpdateElement(randomBirdIndex, Flower.Create(bird.Color, bird.Center));
                Logger.Log(this, "Update Bird -> Flower ");
            }
        }

    }
}
