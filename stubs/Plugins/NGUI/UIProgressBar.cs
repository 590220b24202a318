// Stand-in for NGUI's UIProgressBar: a 0..1 value firing onChange; the bar's widgets are held, not resized.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget backgroundWidget
	{
		get { return mBG; }
		set { mBG = value; }
	}

	/// <summary>
	/// Clamped to 0..1; a different value runs onChange.
	/// </summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			EventDelegate.Execute(onChange);
		}
	}
}
