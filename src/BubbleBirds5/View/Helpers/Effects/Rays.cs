/*
 * Builds a fan of ray sprites around a centre, in the editor or at runtime. CreateRays clones one
 * template sprite into evenly rotated copies under the template's parent. UpdateRays rebuilds the
 * list and count from whatever sprite children exist. The serialized list lets a later CreateRays
 * find and remove the previous copies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Helpers.Effects
{
	[ExecuteInEditMode]
	public class Rays : MonoBehaviour
	{

		[SerializeField]
		private UISprite _oneRaySprite;

		[SerializeField]
		private int _countRays;

		[SerializeField]
		private List<UISprite> _raySprites;

		public void UpdateRays()
		{
			if(_raySprites == null)
			{
				_raySprites = new List<UISprite>();
			}
			_raySprites.Clear();

			// Picks up active UISprites on this object and all its children, so the template and
			// any hand-placed sprites are counted too.
			UISprite[] tempSprites = gameObject.GetComponentsInChildren<UISprite>();

			for(int i = 0, len = tempSprites.Length; i < len; ++i)
			{
				_raySprites.Add(tempSprites[i]);
			}

			_countRays = _raySprites.Count;
		}
		public void CreateRays()
		{
			if(_raySprites == null)
			{
				_raySprites = new List<UISprite>();
			}

			// Walks backward and spares the template, which stays as ray 0 with its own rotation.
			for(int i = _raySprites.Count - 1; i >= 0; --i)
			{
				if(_raySprites[i] != null && _raySprites[i] != _oneRaySprite)
				{
					DestroyImmediate(_raySprites[i].gameObject);
				}
			}

			_raySprites.Clear();
			_raySprites.Add(_oneRaySprite);

			for (int i = 1; i < _countRays; ++i)
			{
				GameObject newObject = NGUITools.AddChild(_oneRaySprite.cachedTransform.parent.gameObject, _oneRaySprite.gameObject);
				// Copy i sits at i * 360 / count degrees; with 8 rays the copies are at 45, 90 and
				// so on up to 315. A count of 0 or 1 leaves only the template.
				newObject.transform.localRotation = Quaternion.Euler(0, 0, i * 360f / _countRays);

				UISprite sprite = newObject.GetComponent<UISprite>();

				if (sprite != null)
				{
					sprite.MakePixelPerfect();
				}

				TweenAlpha tweenAlpha = newObject.GetComponent<TweenAlpha>();

				if (tweenAlpha != null)
				{
					// A random start delay in the range from 0 to three times the duration keeps
					// the rays from fading in step.
					tweenAlpha.delay = Random.Range(0, tweenAlpha.duration * 3);
				}

				TweenWidth tweenWidth = newObject.GetComponent<TweenWidth>();

				if (tweenWidth != null)
				{
					tweenWidth.delay = Random.Range(0, tweenWidth.duration * 3);
				}

				newObject.name = "Ray " + i;

				_raySprites.Add(sprite);
			}
		}
	}
}
