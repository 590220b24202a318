// Stand-in for 2D Toolkit's tk2dCamera: the native (design) resolution, the screen's resolution and the zoom factor.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 960;
    public int nativeResolutionHeight = 640;

    [SerializeField]
    private float zoomFactor = 1f;

    /// <summary>
    /// The resolution rendered to: the screen's.
    /// </summary>
    public Vector2 TargetResolution
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }

    public Vector2 NativeResolution
    {
        get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); }
    }

    public float ZoomFactor
    {
        get { return zoomFactor; }
        set { zoomFactor = value; }
    }
}
