/*
 * One card in a stack of loading images. Show sets the background and a bird on the left or right,
 * tilts and jitters the card randomly around the position recorded in Start, resets it to full
 * white and raises its panel above the base depth. Each FadeOut call advances one step, darkening
 * the colors and lowering the panel depth, until the last step hides the card.
 */
using System;
using UnityEngine;

public class LoadingImage : MonoBehaviour
{
	[SerializeField]
	private UIPanel _panel;

	[SerializeField]
	private UISprite _paper;

	[SerializeField]
	private UISprite _background;

	[SerializeField]
	private UITexture _logo;

	[SerializeField]
	private UISprite _leftBird;

	[SerializeField]
	private UISprite _rightBird;

	[SerializeField]
	private int _layerDepth;

	public bool Showed { get; private set; }

	private int _currentFadeOutState;

	private int _currentRotation;

	private Vector3 _startPosition;

	public void Start()
	{
		// The rest position is captured once. Every Show offsets from it, so the jitter does not
		// accumulate.
		this._startPosition = base.transform.localPosition;
	}

	public void Show(string bird, string bg, int totalImages, int _birdSide)
	{
		this._background.spriteName = bg;
		// 0 selects the left bird, and any other value selects the right one.
		if (_birdSide == 0)
		{
			NGUITools.SetActive(this._leftBird.gameObject, true);
			NGUITools.SetActive(this._rightBird.gameObject, false);
			this._leftBird.spriteName = bird;
			// MakePixelPerfect resizes the sprite to the native size of its new image.
			this._leftBird.MakePixelPerfect();
		}
		else
		{
			NGUITools.SetActive(this._leftBird.gameObject, false);
			NGUITools.SetActive(this._rightBird.gameObject, true);
			this._rightBird.spriteName = bird;
			this._rightBird.MakePixelPerfect();
		}
		base.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (float)this.GetRandomRotation()));
		// X jitters between -10 and 10 and Y between 0 and 10, in local units.
		base.transform.localPosition = this._startPosition + new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(0f, 10f), 0f);
		this._currentFadeOutState = 0;
		// Example: a layer depth of 10 with 3 images gives a panel depth of 13.
		this._panel.depth = this._layerDepth + totalImages;
		this.SetColor(Color.white);
		this.Showed = true;
		NGUITools.SetActive(base.gameObject, true);
	}

	private int GetRandomRotation()
	{
		// Int Range excludes 16, so the angle runs from -15 to 15 degrees. A result equal to
		// _currentRotation is redrawn. This class leaves that field at 0, so the tilt is never 0.
		int num = UnityEngine.Random.Range(-15, 16);
		if (num == this._currentRotation)
		{
			return this.GetRandomRotation();
		}
		return num;
	}

	public void FadeOut(int totalStates)
	{
		this._currentFadeOutState++;
		if (this._currentFadeOutState < totalStates)
		{
			// Example with totalStates 4: calls 1 to 3 set brightness 0.75, 0.5 and 0.25 and depth
			// base+3, +2 and +1, and the fourth call hides the card.
			float num = 1f - (float)this._currentFadeOutState / (float)totalStates;
			this._panel.depth = this._layerDepth + totalStates - this._currentFadeOutState;
			// The three-argument Color keeps alpha at 1, so the card darkens rather than becoming
			// transparent.
			this.SetColor(new Color(num, num, num));
		}
		else
		{
			this.Hide();
		}
	}

	private void SetColor(Color color)
	{
		this._paper.color = color;
		this._background.color = color;
		this._leftBird.color = color;
		this._rightBird.color = color;
		this._logo.color = color;
	}

	public void Hide()
	{
		this.Showed = false;
		NGUITools.SetActive(base.gameObject, false);
	}
}
