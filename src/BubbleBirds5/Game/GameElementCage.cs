/*
 * A coloured bird whose colour hook only defers to the base, so it behaves as BirdColored.
 */
using BubbleBirds5.Model.Game.Birds;
using UnityEngine;
using UnityEngine.UI;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class GameElementCage : BirdColored
    {
        protected override void OnAfterSetBirdColor(Color birdColor)
        {
            base.OnAfterSetBirdColor(birdColor);
        }
    }

}
