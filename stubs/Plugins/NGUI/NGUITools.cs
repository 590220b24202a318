// Stand-in for NGUI's NGUITools: the activation and hierarchy helpers the game calls; drawing-related ones do nothing.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	public static void SetActive(GameObject go, bool state, bool compatibilityMode = true)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		if (go == null) return;
		Transform t = go.transform;
		for (int i = 0, imax = t.childCount; i < imax; ++i)
			t.GetChild(i).gameObject.SetActive(state);
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// Instantiates the prefab under the parent with a reset local transform and the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// The first T on the object or on one of its parents.
	/// </summary>
	internal static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	// Widgets are not drawn, so nothing caches the parent panel.
	public static void MarkParentAsChanged(GameObject go) { }

	public static void MakePixelPerfect(Transform t)
	{
		UIWidget[] widgets = t.GetComponentsInChildren<UIWidget>();
		for (int i = 0; i < widgets.Length; ++i) widgets[i].MakePixelPerfect();
	}

	// No widget geometry to fit the collider to.
	public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive) { }

	// Editor-only in NGUI.
	public static void SetDirty(Object obj) { }
}
