using Assets.Scripts.QuestSystem.View.View;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View
{
    /// <summary>
    /// Хелпер для высчитывания стороны для отображения подсказки.
    /// </summary>
    public class HintSideHelper : MonoBehaviour
    {
        /// <summary>
        /// Chosen per button in the inspector; LevelButtonHintView reads it from its parent in
        /// Start.
        /// </summary>
        [SerializeField]
        private LevelButtonHintView.HintSide _hintSide;

        public LevelButtonHintView.HintSide Side
        {
            get { return _hintSide; }
        }
    }
}
