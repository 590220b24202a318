// Stand-in for NGUI's NGUIMath: widget bounds computed from the widgets' sizes, pivots and transforms.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// Bounds of all widgets under the transform, in world space.
	/// </summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
	{
		return Calculate(trans, null);
	}

	/// <summary>
	/// Bounds of all widgets under the transform, in the transform's own local space.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return Calculate(trans, trans);
	}

	static Bounds Calculate(Transform trans, Transform relativeTo)
	{
		if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);

		UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;

		for (int i = 0; i < widgets.Length; ++i)
		{
			UIWidget w = widgets[i];
			if (!w.enabled) continue;
			Vector3[] corners = w.localCorners;
			Transform wt = w.cachedTransform;

			for (int j = 0; j < corners.Length; ++j)
			{
				Vector3 v = wt.TransformPoint(corners[j]);
				if (relativeTo != null) v = relativeTo.InverseTransformPoint(v);

				if (!any)
				{
					min = v;
					max = v;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
			}
		}

		if (!any)
		{
			Vector3 p = relativeTo != null ? Vector3.zero : trans.position;
			return new Bounds(p, Vector3.zero);
		}
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}
