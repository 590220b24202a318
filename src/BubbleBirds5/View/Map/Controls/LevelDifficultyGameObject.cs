/*
 * Inspector entry that pairs a GameObject with the difficulty for which LevelDifficultyActivator
 * shows it.
 */
using BubbleBirds5.Model.Level;
using System;
using UnityEngine;
namespace BubbleBirds5.View.Map.Controls
{
    [Serializable]
    class LevelDifficultyGameObject
    {
        #region FIELDS
        public GameObject GameObject;
        public LevelDifficulty Difficulty;
        #endregion
    }
}
