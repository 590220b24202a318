/*
 * Lets animated values reach tk2d components in play and edit mode. Each LateUpdate rebuilds the
 * sprite when its color or scale changed, and pushes textColor and textScale onto the text mesh,
 * then commits it, when they differ.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour
{
	tk2dBaseSprite sprite;
	tk2dTextMesh textMesh;
	/// <summary>
	/// Last seen sprite color and scale, so Build runs only when one of them changes.
	/// </summary>
	Color color = Color.white;
	Vector3 scale = Vector3.one;

	public Color textColor = Color.white;
	public Vector3 textScale = Vector3.one;

	void Start()
	{
		sprite = GetComponent<tk2dBaseSprite>();
		textMesh = GetComponent<tk2dTextMesh>();
		if (sprite != null)
        {
			color = sprite.color;
			scale = sprite.scale;
		}
		if (textMesh != null)
        {
			textColor = textMesh.color;
            textScale = textMesh.scale;
		}
	}

	void LateUpdate()
	{
		DoUpdate();
	}
	
	void DoUpdate()
	{
		if (sprite != null)
			if (sprite.color != color || sprite.scale != scale)
			{
				color = sprite.color;
                scale = sprite.scale;
				sprite.Build();
			}
		if (textMesh != null)
			if (textMesh.color != textColor || textMesh.scale != textScale)
			{
				textMesh.color = textColor;
				textMesh.scale = textScale;
				textMesh.Commit ();
			}
	}
}
