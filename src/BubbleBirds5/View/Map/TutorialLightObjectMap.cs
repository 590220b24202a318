/*
 * Provides a darkening overlay that fades in a chosen background and lifts one object above it.
 * Show picks the preset, activates the overlay and tweens _groupBack alpha from 0 to 1.
 * HighlightObject moves the target into the light panel, or into a scale-matching parent for map
 * objects, and leaves _pointAnchorObject at the target's old spot in its old parent. A coroutine
 * copies the anchor's world position onto the target each frame, so it tracks where it would have
 * been. Restoring puts the target back in its old parent at that spot; Hide always restores, and
 * HighlightObject restores any previous target first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Map;
using BubbleBirds5.Queue;

namespace BubbleBirds5.View.Map
{
	public class TutorialLightObjectMap : MonoBehaviour
	{
		/// <summary>
		/// Pairs a preset with its background object. SetPreset shows every entry whose Type
		/// matches and hides the rest, so a preset with no entry shows no background.
		/// </summary>
		[Serializable]
		public sealed class PresetData
		{
			public LightPreset Type;
			public GameObject ObjBack;
		}

		public enum LightPreset
		{
			normalBack = 0,
			purpleBack = 1,
		}
		
		private const float ANIMATION_SPEED = 1f;
		
		[SerializeField] 
		private UIPanel _panel = null;
		
		[SerializeField]
		private Transform _panelLight = null;

		[SerializeField]
		private Transform _parentOffsetScale = null;
		
		[SerializeField]
		private List<PresetData> _presets = new List<PresetData>();

		[SerializeField]
		private AnimatedAlpha _groupBack = null;

		[SerializeField]
		private MapProgressView _progressMap = null;

		[SerializeField]
		private Transform _pointAnchorObject = null;
		
		private Transform _oldParentLightiningObj = null;
		private GameObject _lightiningObj = null;

		private Vector3 _oldPoint = Vector3.zero;

		private Coroutine _fixOffestCoroutine = null;

		private LightPreset _curPreset;
		
		#region IU

		public int LayerPanel
		{
			get { return _panel.sortingOrder; }
		}

		public void Show(System.Action onCompleteShow, bool withAnim = true, float speed = ANIMATION_SPEED, LightPreset preset = LightPreset.normalBack)
		{
			_curPreset = preset;
			SetPreset(preset);
			NGUITools.SetActive(gameObject, true);

			float endValueAlpha = 1f;
			// onCompleteShow is called only from the tween's completion; with withAnim false, the
			// alpha is set directly and the callback is not invoked.
			if (withAnim)
			{
				// Resetting alpha and killing tweens on _groupBack makes a repeated Show restart
				// the fade rather than run two tweens at once.
				_groupBack.alpha = 0f;
				DG.Tweening.DOTween.Kill(_groupBack);
				
				DOTween.To(() => _groupBack.alpha, x=> _groupBack.alpha = x, endValueAlpha, speed)
					.OnComplete(() =>
					{
						if (onCompleteShow != null)
						{
							onCompleteShow();
						}
					})
					.SetTarget(_groupBack);
			}
			else
			{
				_groupBack.alpha = endValueAlpha;
			}
		}
	
		public void ResetHighlight()
		{
			HightlightDeactive();
		}

		public void HighlightObject(GameObject obj, bool objFromMap = false)
		{
			if (_lightiningObj != null)
			{
				HightlightDeactive();
			}

			HightlightActive(obj, objFromMap);
		}

		public void Hide(bool withAnim = false, System.Action onComplete = null)
		{
			// The show tween is killed first. The highlighted object is restored at once, even
			// when the fade-out is animated.
			DG.Tweening.DOTween.Kill(_groupBack);
			HightlightDeactive();
			if (withAnim)
			{
				DOTween.To(() => _groupBack.alpha, x=> _groupBack.alpha = x, 0, 1f)
					.OnComplete(() =>
					{
						NGUITools.SetActive(gameObject, false);
						if (onComplete != null)
						{
							onComplete();
						}
					});
			}
			else
			{
				NGUITools.SetActive(gameObject, false);
			}
		}

		private void SetPreset(LightPreset presetType)
		{
			foreach (var data in _presets)
			{
				bool isTypeObj = data.Type == presetType;
				NGUITools.SetActive(data.ObjBack, isTypeObj);
			}
		}

		#endregion

		#region Logic

		private void HightlightDeactive()
		{
			StopFixOffset();
			
			// Restoring needs both the old parent and the object; otherwise the fields are just
			// cleared.
			if (_oldParentLightiningObj != null && _lightiningObj != null)
			{
				_lightiningObj.transform.SetParent(_oldParentLightiningObj);
				// The anchor's local position was copied from the object in the same parent, so
				// this returns the object to where the anchor last sat.
				_lightiningObj.transform.localPosition = _pointAnchorObject.localPosition;
				_pointAnchorObject.SetParent(transform);
				NGUITools.MarkParentAsChanged(_lightiningObj);
			}

			_oldParentLightiningObj = null;
			_lightiningObj = null;

		}

		[ContextMenu("Test show")]
		private void TestShow()
		{
			 Show(() =>
			 	{
			 		var mapUi = Singleton<UIController>.Instance.Get<MapMenuView> ();
			 	}, true, ANIMATION_SPEED, LightPreset.purpleBack);
		}
		
		[ContextMenu("Test show 2")]
		private void TestShow2()
		{
			 Show(() =>
			 	{
			 		var mapUi = Singleton<UIController>.Instance.Get<MapMenuView> ();
			 	}, true, ANIMATION_SPEED);
		}
		
		[ContextMenu("Test hide")]
		private void TestHide()
		{
			Hide();
		}

		

		private void HightlightActive(GameObject obj, bool objFromMap)
		{
			StopFixOffset();
			
			_lightiningObj = obj;

			if (_lightiningObj != null)
			{
				// The anchor becomes a sibling at the object's local position, marking its
				// original place in the map hierarchy.
				_pointAnchorObject.SetParent(obj.transform.parent);
				_pointAnchorObject.localPosition = obj.transform.localPosition;
				
				
				_oldParentLightiningObj = obj.transform.parent;

				if (objFromMap)
				{
					NormilizeScaleParent();
					obj.transform.SetParent(_parentOffsetScale);
				}
				else
				{
					obj.transform.SetParent(_panelLight);
				}
				NGUITools.MarkParentAsChanged(obj);

				_fixOffestCoroutine = StartCoroutine(TryFixOffsetCorotine());
			}
		}

		private void NormilizeScaleParent()
		{
			// SetParent keeps world scale by default, so after this round trip _parentOffsetScale
			// has the same world scale as a unit-scale child of MapPanel while sitting under
			// _panelLight.
			if (_progressMap != null)
			{
				_parentOffsetScale.SetParent(_progressMap.MapPanel);
				_parentOffsetScale.localScale = Vector3.one;
				_parentOffsetScale.SetParent(_panelLight);
			}
		}

		private IEnumerator TryFixOffsetCorotine()
		{
			while (true)
			{
				// Yielding first means the position is first applied on the next frame after
				// reparenting.
				yield return null;
				_lightiningObj.transform.position = _pointAnchorObject.transform.position;
			}
		}

		private void StopFixOffset()
		{
			if (_fixOffestCoroutine != null)
			{
				StopCoroutine(_fixOffestCoroutine);
				_fixOffestCoroutine = null;
			}
		}
		
		#endregion		
	}
}
