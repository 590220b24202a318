/*
 * Plays a particle prefab as a bird effect, with a sorting order relative to the board. OnInit
 * collects the child particle systems and records each renderer's authored sorting order. On each
 * Play, UpdateLayer adds a board-based layer to those base orders. Play starts the particles, and
 * a coroutine checks every frame until they stop, then runs the callback and deactivates the
 * object. ApplyParams shows Colored-tagged children tinted by the given color index, or hides them
 * when no color is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BubbleBirds5.Game;
using CalveVel.Helpers.Singleton;
using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;

public class ParticleEffect : BirdEffectBase
{
	#region Fields

	[SerializeField] private ParticleSystem _particleEffect;

	private Renderer _effectRenderer;
	private ParticleSystem[] _allParticles;

	/// <summary>
	/// Keeps one particle system's authored sortingOrder, so each layer change adds to the base
	/// instead of piling onto the last result.
	/// </summary>
	public class LayerParticles
	{
		public ParticleSystem _curParticle;
		public int initOrderLayer;
		public ParticleSystemRenderer particleRender;

		public void SetParticleLayer(int val)
		{
			if (particleRender != null)
			{
				particleRender.sortingOrder = val + initOrderLayer;
			}
		}
	}

	List<LayerParticles> _initLayerParticle = new List<LayerParticles>();
	#endregion

	#region  Init
	private void Reset()
	{
		_particleEffect = GetComponent<ParticleSystem>();
	}

	public override void OnInit()
	{
		_allParticles = _particleEffect.GetComponentsInChildren<ParticleSystem>(true);

		_effectRenderer = _particleEffect.GetComponent<Renderer>();

		CachParticle();
	}

	public override BirdEffectBase Clone()
	{
		var particlesClone = Instantiate(GetGameObject()).GetComponent<ParticleEffect>();
		particlesClone.GetGameObject().transform.SetParent(GetGameObject().transform.parent);
		particlesClone.OnInit();

		// Copies the source's base orders index by index up to the shorter list. The clone's
		// renderers can already hold shifted orders if the source has played before being
		// instantiated.
		for (int i = 0; i < particlesClone._initLayerParticle.Count && i < _initLayerParticle.Count; i++)
		{
			particlesClone._initLayerParticle[i].initOrderLayer = _initLayerParticle[i].initOrderLayer;
		}

		return particlesClone;
	}
	#endregion

	#region  BirdEffectBase implementation

	public override void Play(Action callback)
	{
		UpdateLayer();
		gameObject.SetActive(true);
		_particleEffect.Play(true);

		StartCoroutine(WaitingStopParticleSystem(callback));
	}

	public override bool IsPlaying()
	{
		return _particleEffect.isPlaying;
	}

	public override GameObject GetGameObject()
	{
		return gameObject;
	}

	public override void ApplyParams(Hashtable animParams)
	{
		foreach(var p in _allParticles)
		{
			if (p != null && p.tag.Equals("Colored"))
			{
				if (animParams.ContainsKey("color"))
				{
					// The value must be a boxed int used as the index into
					// GameConsts.BirdBlowupColor.
					var index = (int)animParams["color"];
					p.gameObject.SetActive(true);
					var curMain = p.main;
					curMain.startColor = GameConsts.BirdBlowupColor[index];
				}
				else 
				{
					// Without a color key the colored children are hidden, and they stay hidden
					// until a later call supplies one.
					p.gameObject.SetActive(false);
				}



			}
		}


	}

	public override Renderer GetRenderer()
	{
		return _effectRenderer;
	}
	#endregion

	private void CachParticle()
	{
		var particles = _particleEffect.GetComponentsInChildren<ParticleSystem>(true);
		_initLayerParticle.Clear();
		foreach (var curParticle in particles)
		{
			_initLayerParticle.Add(new LayerParticles
			{
				_curParticle = curParticle,
				initOrderLayer = curParticle.GetComponent<ParticleSystemRenderer>().sortingOrder,
				particleRender = curParticle.GetComponent<ParticleSystemRenderer>()
			});
		}
	}

	private IEnumerator WaitingStopParticleSystem(Action callback)
	{
		// Pushes the first check past the frame in which Play was called.
		yield return new WaitForEndOfFrame();
		while (true)
		{
			// Yielding a bool waits one frame, so isStopped is checked once per frame.
			yield return _particleEffect.isPlaying;
			if (_particleEffect.isStopped)
			{
				if (callback != null)
					callback();
				gameObject.SetActive(false);
				yield break;
			}

		};
	}

	private void UpdateLayer() 
	{
		Layer = GameplaySettings.Game.GetLayer(
			Singleton<GameBoardTable>.Instance.GetRowsCount() + GameplaySettings.Game.OffsetLayerFx);
		SetLayer(Layer);
	}

	private void SetLayer(int layer)
	{
		Layer = layer;
		foreach(var i in _initLayerParticle)
		{
			i.SetParticleLayer(layer);
		}
	}
}
