/*
 * Switches each listed object on or off according to whether its goal matches the given level
 * goal.
 */
using BubbleBirds5.Model.Level;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Controls
{
    public class LevelGoalActivator : MonoBehaviour
    {
        #region FIELDS
        [SerializeField]
        private List<LevelGoalGameObject> _gameObjects;

        #endregion


        #region PUBLIC API

        public void SetActiveState(LevelGoal levelGoal)
        {
            foreach (var item in _gameObjects)
            {
                var getActiveByGoal = item.Goal == levelGoal;
                // Invert flips the match, so an inverted entry shows for every goal except its
                // own.
                var result = item.Invert ? !getActiveByGoal : getActiveByGoal;
                item.GameObject.SetActive(result);
            }
        }

        #endregion
    }
}
