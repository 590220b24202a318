/*
 * An animated element that adds no behaviour of its own.
 */
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Game
{
     public class BirdPowerup : GameElementAnimated
    {
    }
}
