// Stand-in for NGUI's UIBasicSprite: holds flip, fill and border kind; draws nothing.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	public enum AdvancedType
	{
		Invisible,
		Sliced,
		Tiled,
	}

	[SerializeField] protected Flip mFlip = Flip.Nothing;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert = false;

	public AdvancedType rightType = AdvancedType.Sliced;

	public Flip flip
	{
		get { return mFlip; }
		// Unlike NGUI, setting flip calls no MarkAsChanged to redraw.
		set { mFlip = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public bool invert
	{
		get { return mInvert; }
		set { mInvert = value; }
	}
}
