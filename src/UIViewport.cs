/*
 * Each LateUpdate, fits this camera's viewport to the screen area between two marker transforms as
 * seen by sourceCamera and scales its orthographic size by that area's height share; it switches
 * the camera off while topLeft is inactive.
 */
using UnityEngine;

/// <summary>
/// This script will work nice with any camera's projection as long as the game board is axis-aligned.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	private Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
    {
		if (topLeft != null && bottomRight != null) 
		{
			if (topLeft.gameObject.activeInHierarchy)
			{
				Vector3 p0 = sourceCamera.WorldToScreenPoint(topLeft.position);
				Vector3 p1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

				// On a 1000x1000 screen with p0 (100, 900) and p1 (500, 300) the rect is x 0.1, y
				// 0.3, width 0.4, height 0.6, so orthographicSize becomes 0.6 times fullSize.
				Rect cameraRect = new Rect(p0.x / Screen.width, p1.y / Screen.height,
					(p1.x - p0.x) / Screen.width, (p0.y - p1.y) / Screen.height);

				float newSize = fullSize * cameraRect.height;
				if (cameraRect != mCam.rect) mCam.rect = cameraRect;
				if (mCam.orthographicSize != newSize) mCam.orthographicSize = newSize;

				mCam.enabled = true;
			}
			else
			{
				mCam.enabled = false;
			}
		}
	}
}
