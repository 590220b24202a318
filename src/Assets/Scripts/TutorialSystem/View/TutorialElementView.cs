using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// A tutorial element created in the tutorial panel: its id, its main widget and its text.
    /// </summary>
    public class TutorialElementView : MonoBehaviour
    {
        public string ElementID;
        public UIWidget Widget;
        public UILabel Label;

        public void SetWidgetAlpha(float alpha)
        {
            if (Widget != null)
            {
                Widget.alpha = alpha;
            }
        }
    }
}
