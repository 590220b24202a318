// Stand-in for NGUI's UILabel: holds its text and state; draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = value; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}

	// One quad a character: no shadow or outline geometry is built.
	public int quadsPerCharacter
	{
		get { return 1; }
	}

	// No font is measured.
	public void UpdateNGUIText() { }
}
