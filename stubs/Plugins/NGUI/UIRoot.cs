// Stand-in for NGUI's UIRoot: holds the design resolution the UI is scaled to.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;

	public int activeHeight
	{
		get { return manualHeight; }
	}

	/// <summary>
	/// UI units per screen pixel: the design height over the screen height.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get
		{
			int h = Screen.height;
			return h > 0 ? (float)activeHeight / h : 1f;
		}
	}
}
