/*
 * Inspector entry holding a GameObject, the goal it matches, and whether LevelGoalActivator
 * inverts that match.
 */
using BubbleBirds5.Model.Level;
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Controls
{
    [Serializable]
    class LevelGoalGameObject
    {
        #region FIELDS
        public GameObject GameObject;
        public LevelGoal Goal;
        public bool Invert;
        #endregion
    }
}
