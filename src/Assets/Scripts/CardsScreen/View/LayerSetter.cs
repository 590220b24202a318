/*
 * Reorders the NGUI draw depth of the location panels whenever the centring script reports a newly
 * centred child. The panels under the container are collected once in Start. On each centring, the
 * centred panel gets depth 0 and every other panel gets minus its distance in list order. Panels
 * farther from the centre therefore get lower depths and draw behind nearer ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.CardsScreen.View
{
    public class LayerSetter : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemContainer;
        [SerializeField]
        private UICenterOnChild _centerOnChild;

        private int _indexOfCenterObject;
        private List<UIPanel> _itemLocationPanels;

        private void Start()
        {
            _itemLocationPanels = _itemContainer.GetComponentsInChildren<UIPanel>().ToList();
            _centerOnChild.onCenter += OnCenterHandler;
            Debug.LogFormat("[LayerSetter] Start: _itemLocationPanels items count:{0}", _itemLocationPanels.Count);
        }

        private void OnCenterHandler(GameObject centeredObject)
        {
            UIPanel uiPanel = GetUIPanelByGameObject(centeredObject);

            if (uiPanel == null)
            {
                // Throws when the centred object is not one of the panels collected in Start, for
                // example a child added after Start.
                throw new ArgumentNullException("centeredUIPanel");
            }

            // Must be set before UpdateUIPanelLayer, which reads it to compute every other panel's
            // depth.
            _indexOfCenterObject = _itemLocationPanels.IndexOf(uiPanel);
            UpdateUIPanelLayer(uiPanel);

            Debug.LogFormat("[LayerSetter] OnCenterHandler: centeredObject: {0}, uiPanel: {1}", centeredObject.name, uiPanel.name);
        }

        private UIPanel GetUIPanelByGameObject(GameObject gameObject)
        {
            UIPanel result = _itemLocationPanels.FirstOrDefault(itemLocation => itemLocation.gameObject.Equals(gameObject));
            return result;
        }

        private void UpdateUIPanelLayer(UIPanel uiPanel)
        {
            for (int i = 0; i < _itemLocationPanels.Count; i++)
            {
                UIPanel item = _itemLocationPanels[i];

                if (item == uiPanel)
                {
                    item.depth = 0;
                }
                else
                {
                    // With the centre at index 3, panel 1 gets 3 - 1 = 2, which is negated to -2.
                    // Panel 5 gets 3 - 5 = -2, which is kept as it is.
                    int depth = _indexOfCenterObject - i;

                    if (depth > 0)
                    {
                        depth *= -1;
                    }

                    item.depth = depth;
                }
            }
        }
    }
}
