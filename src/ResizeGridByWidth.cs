/*
 * On enable or from the context menu, widens a UIGrid's cells on screens whose height-to-width
 * ratio is below _minRatioSceen, then repositions the grid.
 */
using UnityEngine;

[RequireComponent(typeof(UIGrid))]
[ExecuteInEditMode]
public class ResizeGridByWidth : MonoBehaviour
{
    [SerializeField] private    UIGrid  _grid;
    [SerializeField]    private     float       _minRatioSceen      = 1.78f;
    [SerializeField]    private     float       _startOffsetXElement    = 300;
    [SerializeField]    private     float       _addXResize         = 300;

    private float CurrentRatioSceen
    {
      get 
      {
          return Screen.height / (1.0f * Screen.width);
      }
    }

	void OnEnable () 
	{
        Resize();
	}

    [ContextMenu("Resize")]
    private void Resize()
    {
        if (_grid != null )
        {
            float offset    = _minRatioSceen - CurrentRatioSceen;
            
            if (offset > 0)
            {
                // A ratio of 1.33 gives an offset of 0.45 and a width of 300 + 300 × 0.45 = 435.
                // Ratios at or above 1.78 keep 300.
                _grid.cellWidth = _startOffsetXElement + _addXResize * offset;
            }
            else
            {
                _grid.cellWidth = _startOffsetXElement;
            }
            _grid.Reposition();
        }
    }
}
