/*
 * Tutorial command that shows the map's back shade with Preset at Speed and highlights one
 * element, only in the menu scene; elsewhere it just calls EndCommand. It can save the element's
 * current layer and then moves it relative to the shade panel's layer.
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
    public class SetTutorialElementEnableBackShade : AbstractCommand
    {
        #region fields

        public View.ElementType HighlightElement;
        public TutorialLightObjectMap.LightPreset Preset;
        public bool IsObjectMap;
        public float Speed = 1;
        public bool IsSaveCurrentLayer = true;
        public int OffsetLayerHighlightElement = 1;

        #endregion

        #region methods

        public override void Execute()
        {
            if (NavigationManager.Instance.CurrentTypeScene == TypeScenes.menu)
            {
                var lightController = MapViewController.Instance.LightObject;
                var highlightElement = TutorialCommandProvider.GetElement(HighlightElement);

                lightController.Show(null, true, Speed, Preset);

                if (highlightElement != null)
                {
                    // IsObjectMap is passed through to the light controller unchanged when
                    // highlighting the prefab.
                    lightController.HighlightObject(highlightElement.ElementPrefab, IsObjectMap);

                    var layerResolver = highlightElement.ElementPrefab.GetComponent<ILayerResolver>();
                    if (layerResolver != null)
                    {
                        if (IsSaveCurrentLayer)
                        {
                            // Saved before SetLayer overwrites it; with IsSaveCurrentLayer false
                            // the earlier layer is not kept.
                            layerResolver.SaveLayer();
                        }
                        // Example: with LayerPanel 10 and the default offset 1, the element's
                        // layer becomes 11.
                        layerResolver.SetLayer(lightController.LayerPanel + OffsetLayerHighlightElement);
                    }
                    var actionResolver = highlightElement.ElementPrefab.GetComponent<IActionResolver>();

                }
            }
            EndCommand();
        }

        #endregion
    }
}
