/*
 * Shows a floating score label. ApplyParams sets the text and color from the score and textColor
 * keys. Play runs a 0.5 second DOTween from 0 to 1 that raises the text by up to 25 screen-scaled
 * units, pulses its scale and fades its alpha. StopAnimation then clears the playing flag, runs
 * the callback and deactivates the object. OnInit must run first, because it caches the transform,
 * renderer and rise distance that the update uses.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5
{
	namespace Game
	{
		using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;


		public class ScoreEffect : BirdEffectBase
		{
			[SerializeField] private tk2dTextMesh _birdTextMesh;
			private GameObject _birdTextObject;
			private Transform _birdTextObjectTransform;
			/// <summary>
			/// z stays at -45 on every frame; only y is changed by the tween.
			/// </summary>
			private Vector3 _nextPosition = new Vector3(0f, 0f, -45f);
			private float _positionDelta;
			private Vector2 _nextScale;
			private Color _nextColor;
			private bool _isPlaying;
			private Action _storedCallback;
			private Renderer _effectRenderer;

			public override void OnInit()
			{
				if (_birdTextMesh != null)
				{
					_birdTextObject = _birdTextMesh.gameObject;
					_birdTextObjectTransform = _birdTextObject.transform;
					_positionDelta = 25f * GameConsts.ScreenSizeFactor;
					_effectRenderer = _birdTextObject.GetComponent<Renderer>();
				}
			}

			public override void Play(Action callback)
			{
				UpdateLayer();
				_storedCallback = callback;
				_isPlaying = true;
				gameObject.SetActive(true);

				// SetTarget ties the tween to the game object, so it can be found or killed by
				// that target.
				DOTween.To(() => 0f, OnValueUpdated, 1f, 0.5f).OnComplete(StopAnimation).SetTarget(gameObject);
			}

			public override BirdEffectBase Clone() 
			{
				var copy = Instantiate(GetGameObject()).GetComponent<ScoreEffect>();
				copy.GetGameObject().transform.SetParent(GetGameObject().transform.parent);

				copy._nextScale = _nextScale;
				copy._nextPosition = _nextPosition;
				copy._nextColor = _nextColor;
				copy._isPlaying = _isPlaying;

				// The clone gets no callback or renderer from the source; OnInit then caches the
				// clone's own text object and renderer.
				copy._storedCallback = null;
				copy._effectRenderer = null;
				copy.OnInit();

				return copy;
			}

			public override bool IsPlaying()
			{
				return _isPlaying;
			}

			public override GameObject GetGameObject()
			{
				return gameObject;
			}

			public override void ApplyParams(Hashtable animParams)
			{
				if (_birdTextMesh != null)
				{
					if (animParams.ContainsKey("textColor"))
					{
						_nextColor = (Color)animParams["textColor"];
					}

					if (animParams.ContainsKey("score"))
					{
						_birdTextMesh.text = animParams["score"].ToString();
					}
				}
			}

			public override Renderer GetRenderer()
			{
				return _effectRenderer;
			}

			#region Privates

			private void StopAnimation()
			{
				_isPlaying = false;
				if (_storedCallback != null)
					_storedCallback();

				gameObject.SetActive(false);
			}

			private void OnValueUpdated(float value)
			{
				_nextPosition.y = value * _positionDelta;
				_birdTextObjectTransform.localPosition = _nextPosition;

				// Scale swings by ±10% over one sine period: 1.1 at 0.25, 1 at 0.5 and 0.9 at
				// 0.75.
				var targetScale = 1f + Mathf.Sin(value * 2f * Mathf.PI) * 0.1f;
				_nextScale.x = _nextScale.y = targetScale;
				_birdTextObjectTransform.localScale = _nextScale;

				const float speedCoeff = 5f;

				// Alpha rises as 5×value up to 0.2, reaching 1 at 0.2. Between 0.2 and 0.6 it
				// stays at 5, so nothing is written and the last value near 1 remains. From 0.6 it
				// falls as 2.5×(1−value): 1 at 0.6 and 0 at 1.
				var targetAlpha = speedCoeff;
				if (value >= 0.6f)
				{
					targetAlpha = speedCoeff / 2f * (1f - value);
				}
				else if (value <= 0.2f)
				{
					targetAlpha = speedCoeff * value;
				}

				else if (targetAlpha < 1f)
				{
					targetAlpha = 1f;
				}

				if (targetAlpha <= 1f)
				{
					_nextColor.a = targetAlpha;
					_birdTextMesh.color = _nextColor;
				}
			}
			#endregion

			private void UpdateLayer()
			{
				// Puts the text above the board: the row count plus the text layer offset.
				Layer = GameplaySettings.Game.GetLayer(
					Singleton<GameBoardTable>.Instance.GetRowsCount() + GameplaySettings.Game.OffsetLayerText);
				_birdTextMesh.SortingOrder = Layer;
			}

			[ContextMenu("TestEffect")]
			private void TestEffect() 
			{
				var paramss = new Hashtable();
				paramss.Add("score", 123);
				paramss.Add("textColor", Color.yellow);

				ApplyParams(paramss);

		  		Play(null);


			}
		}
	}
}
