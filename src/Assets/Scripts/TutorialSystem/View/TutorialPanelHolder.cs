using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// The UI panel that tutorial elements are created in.
    /// </summary>
    public class TutorialPanelHolder : MonoBehaviour
    {
        public UIPanel Panel;
    }
}
