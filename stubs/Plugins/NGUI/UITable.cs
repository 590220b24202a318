// Stand-in for NGUI's UITable: stacks its active children by their widget bounds in columns.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public bool repositionNow = false;

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void LateUpdate()
	{
		if (repositionNow) Reposition();
	}

	/// <summary>
	/// Each child goes right of the previous one in its row, and a row goes below the tallest child of the
	/// row above; with no columns set everything is one column.
	/// </summary>
	public virtual void Reposition()
	{
		repositionNow = false;
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform child = myTrans.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}

		int perRow = columns > 0 ? columns : 1;
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;

		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 pos = t.localPosition;
			pos.x = x + padding.x - b.min.x;
			pos.y = y - padding.y - b.max.y;
			t.localPosition = pos;

			x += b.size.x + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, b.size.y + padding.y * 2f);

			if ((i + 1) % perRow == 0)
			{
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}
}
