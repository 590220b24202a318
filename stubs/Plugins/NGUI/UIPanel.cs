// Stand-in for NGUI's UIPanel: holds depth, sorting order, alpha and clipping; draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] int mSortingOrder = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>
	/// Clip centre (x, y) and size (z, w) in the panel's local space, before clipOffset.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>
	/// The clipped area's size, or the screen's when the panel does not clip.
	/// </summary>
	public Vector2 GetViewSize()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>
	/// Corners of the visible area in world space: bottom-left, top-left, top-right, bottom-right.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			Vector2 size = GetViewSize();
			float cx = mClipOffset.x + (mClipping != UIDrawCall.Clipping.None ? mClipRange.x : 0f);
			float cy = mClipOffset.y + (mClipping != UIDrawCall.Clipping.None ? mClipRange.y : 0f);
			float x0 = cx - size.x * 0.5f;
			float y0 = cy - size.y * 0.5f;
			float x1 = x0 + size.x;
			float y1 = y0 + size.y;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(x0, y0)),
				t.TransformPoint(new Vector3(x0, y1)),
				t.TransformPoint(new Vector3(x1, y1)),
				t.TransformPoint(new Vector3(x1, y0)) };
		}
	}

	// No draw calls to rebuild.
	public void Refresh() { }

	public void SetDirty() { }
}
