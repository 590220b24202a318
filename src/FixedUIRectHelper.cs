/*
 * Exposes the top and bottom offsets of one FixedUIRect through a singleton as integers, both in
 * NGUI units and in screen pixels.
 */
using CalveVel.Helpers.Singleton;

using UnityEngine;

public class FixedUIRectHelper : Singleton<FixedUIRectHelper>
{
    [SerializeField] private FixedUIRect _fixedRect;
    [SerializeField] private UIRoot _root;

    public int OffsetBottomNGUI
    {
        get
        {
            // The cast truncates toward zero, e.g. 100.9 units becomes 100.
            return (int) _fixedRect.OffsetBottom;
        }
    }

    public int OffsetTopNGUI
    {
        get
        {
            return (int) _fixedRect.OffsetTop;
        }
    }

    public int OffsetBottomPixels
    {
        get
        {
            // Dividing by the root's pixelSizeAdjustment converts NGUI units to pixels before
            // truncating.
            return (int) (_fixedRect.OffsetBottom / _root.pixelSizeAdjustment);
        }
    }
    public int OffsetTopPixels
    {
        get
        {
            return (int) (_fixedRect.OffsetTop / _root.pixelSizeAdjustment);
        }
    }
}
