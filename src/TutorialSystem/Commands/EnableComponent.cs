/*
 * Tutorial command that finds the element for TargetElementType and calls EnableComponent on its
 * prefab's IComponentAvailabilityResolver; a missing element or resolver is skipped silently, and
 * EndCommand runs either way.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using TutorialSystem.Customization;

namespace TutorialSystem.Commands
{
    public class EnableComponent : AbstractCommand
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
                var resolver = targetElement.ElementPrefab.GetComponent<IComponentAvailabilityResolver>();
                if (resolver != null)
                {
                    resolver.EnableComponent();
                }
            }
            EndCommand();
        }

        #endregion
    }
}
