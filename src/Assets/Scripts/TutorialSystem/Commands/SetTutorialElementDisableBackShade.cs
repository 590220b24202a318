/*
 * Tutorial command that removes the map's back shade: in the menu scene it hides the map light
 * object and can restore the highlighted element's layer. In any other scene it does nothing, and
 * it always calls EndCommand.
 */
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.View.Map;
using TutorialSystem.Customization;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetTutorialElementDisableBackShade : AbstractCommand
    {
        #region fields

        public View.ElementType HighlightElement;
        public bool IsResetLayer = true;

        #endregion

        #region methods

        public override void Execute()
        {
            if (NavigationManager.Instance.CurrentTypeScene == TypeScenes.menu)
            {
                var highlightElement = TutorialCommandProvider.GetElement(HighlightElement);
                var lightController = MapViewController.Instance.LightObject;

                // The shade is hidden even when no element matches HighlightElement; only the
                // layer reset depends on the element.
                lightController.Hide(false, null);

                if (highlightElement != null)
                {

                    var layerResolver = highlightElement.ElementPrefab.GetComponent<ILayerResolver>();
                    // The layer is reset only if the prefab has an ILayerResolver and IsResetLayer
                    // is true (the default); false leaves the element on its raised layer.
                    if (layerResolver != null && IsResetLayer)
                    {
                        layerResolver.ResetLayer();
                    }
                }
            }
            EndCommand();
        }

        #endregion
    }
}
