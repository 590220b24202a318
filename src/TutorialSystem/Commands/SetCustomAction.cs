/*
 * Tutorial command that finds the element for TargetElementType and calls SetAction on its
 * prefab's IActionResolver; a missing element or resolver is skipped silently, and EndCommand runs
 * either way.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using TutorialSystem.Customization;

namespace TutorialSystem.Commands
{
    public class SetCustomAction : AbstractCommand
    {
        #region fields

        public ElementType TargetElementType;

        #endregion

        #region methods

        public override void Execute()
        {
            var targetElement = TutorialCommandProvider.GetElement(TargetElementType);
            if (targetElement != null)
            {
                var resolver = targetElement.ElementPrefab.GetComponent<IActionResolver>();
                if (resolver != null)
                {
                    resolver.SetAction();
                }
            }
            EndCommand();
        }

        #endregion
    }
}
