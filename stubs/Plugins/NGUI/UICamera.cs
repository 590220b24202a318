// Stand-in for NGUI's UICamera: marks the camera that sees the UI; input is sent by the player itself.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> list = new List<UICamera>();

	/// <summary>
	/// The first enabled UI camera's Camera, or the main camera when there is none.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < list.Count; ++i)
			{
				Camera cam = list[i] != null ? list[i].GetComponent<Camera>() : null;
				if (cam != null) return cam;
			}
			return Camera.main;
		}
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
