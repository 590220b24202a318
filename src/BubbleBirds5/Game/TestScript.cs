/*
 * Stores a level log string set from outside; while it is non-empty, each OnGUI pass right-aligns
 * the default skin's label text.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class TestScript : MonoBehaviour
    {
        private string _levelLog;
        private GUIStyle _fontStyle;

        /// <summary>
        /// Builds a right-aligned, 25-point red text style once on wake.
        /// </summary>
        private void Awake()
        {
            _fontStyle = new GUIStyle();
            _fontStyle.alignment = TextAnchor.UpperRight;
            _fontStyle.fontSize = 25;
            _fontStyle.normal.textColor = Color.red;
        }

        private void OnGUI()
        {
            if (string.IsNullOrEmpty(_levelLog))
            {
                return;
            }
            
            // Changes the shared GUI skin, so it affects every label drawn through it afterwards.
            GUI.skin.label.alignment = TextAnchor.UpperRight;
        }

        public void SetLevelLog(string log)
        {
            _levelLog = log;
        }
    }
}
