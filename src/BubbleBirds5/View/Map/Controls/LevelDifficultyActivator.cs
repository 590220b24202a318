/*
 * Shows each listed object only when its difficulty equals the given one and hides the rest.
 * Several objects with the same difficulty all show.
 */
using BubbleBirds5.Model.Level;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Controls
{
    public class LevelDifficultyActivator : MonoBehaviour
    {
        #region FIELDS

        [SerializeField]
        private List<LevelDifficultyGameObject> _gameObjects;

        #endregion


        #region PUBLIC API

        public void SetActiveState(LevelDifficulty difficulty)
        {
            foreach (var item in _gameObjects)
            {
                item.GameObject.SetActive(item.Difficulty == difficulty);
            }
        }

        #endregion

    }
}
