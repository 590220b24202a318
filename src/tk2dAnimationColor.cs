/*
 * Each LateUpdate, also in edit mode, copies the public color onto a tk2d sprite or text mesh on
 * the same object. It rebuilds or commits only when the color actually differs.
 */
using UnityEngine;

/// <summary>
/// Script for animate colors
/// </summary>
[ExecuteInEditMode]
public class tk2dAnimationColor : MonoBehaviour
{
	private tk2dBaseSprite _sprite;
	private tk2dTextMesh _text;

	public Color color = Color.white;

	[ContextMenu("Refresh")]
	void Reset()
	{
		// Reset also runs from the context menu and OnEnable; each component is looked up only if
		// not yet cached.
		if (_sprite == null)
			_sprite = GetComponent<tk2dBaseSprite>();
		if (_text == null)
			_text = GetComponent<tk2dTextMesh>();

	}

	void OnEnable()
	{
		Reset();
	}
	
	void LateUpdate()
	{
		if (_sprite != null)
			if (_sprite.color != color)
			{
				_sprite.color = color;
				_sprite.Build();
			}
		if (_text != null)
			if (_text.color != color)
			{
                _text.color = color;
                _text.Commit();
			}

	}
}
