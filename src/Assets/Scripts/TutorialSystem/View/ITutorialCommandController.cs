/*
 * Command provider that is initialized with the tutorial panel holder and element holder.
 */
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    public interface ITutorialCommandController : ITutorialCommandProvider
    {
        void Init(TutorialPanelHolder panelHolder, TutorialElementHolder elementHolder);
    }
}
