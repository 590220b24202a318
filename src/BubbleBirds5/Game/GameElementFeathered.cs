/*
 * A coloured element that adds no behaviour of its own to GameElementColored.
 */
using BubbleBirds5.Model.Game.Birds;
using UnityEngine;

namespace BubbleBirds5.Game 
{
    public class GameElementFeathered : GameElementColored
    {
    }
}
