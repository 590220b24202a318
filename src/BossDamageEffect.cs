/*
 * Animates a colored bird flying from a start point to the boss and bursting into particles on
 * impact. ApplyParams should run before Play: it reads the AnimBossDamageData, tints the child
 * particles tagged Colored, and sets the skin, sorting layers and horizontal flip. Play activates
 * the object and starts a delayed DOTween of _koefDistFly from 0 to 1, which moves the bird on
 * every update. When the tween completes, the damage trigger fires, the particles play and the
 * callback runs. The object deactivates once the particles stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using Spine.Unity;
using BubbleBirds5.Game;
using BubbleBirds5.View.Game;
using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;

public class BossDamageEffect : BirdEffectBase
{
	private const string ANIM_FLY = "Fly";
	private const string ANIM_DAMAGE = "Damage";

	[SerializeField] private Tk2DSpriteArray[] _layers;
	[SerializeField] private ParticleSystem _particleEffect;
	[SerializeField] private SkeletonAnimator _bird;
	[SerializeField] private Animator _anim;
	[SerializeField] private BirdColorSkinSwith _skinSwitcher;

	private Renderer _effectRenderer;
	private Action _callback;
	/// <summary>
	/// Starts as a fresh instance so that UpdateLayer and the tint step have data to read;
	/// ApplyParams replaces it when the key is present.
	/// </summary>
	private AnimBossDamageData _animData = new AnimBossDamageData();

	/// <summary>
	/// Tween progress from 0 to 1, shared by the x lerp and the curve-shaped y lerp.
	/// </summary>
	[Range(0,1)]
	private float _koefDistFly;
	[SerializeField] private float _delayBeforeFly = 0.33f;
	[SerializeField] private AnimationCurve _curveFly;

	#region Init
	private void Reset()
	{
		_particleEffect = GetComponent<ParticleSystem>();
	}

	public override void OnInit()
	{
		_effectRenderer = _particleEffect.GetComponent<Renderer>();
	}

	public override BirdEffectBase Clone()
	{
		BossDamageEffect crystalClone = Instantiate(GetGameObject()).GetComponent<BossDamageEffect>();
		crystalClone.GetGameObject().transform.SetParent(GetGameObject().transform.parent);
		// The clone goes under the original's parent and caches its own renderer through OnInit.
		crystalClone.OnInit();

		return crystalClone;
	}

	#endregion

	#region  BirdEffectBase implementation

	public override void Play(Action callback)
	{
		UpdateLayer();
		gameObject.SetActive(true);
		_callback = callback;
		StartAnimFly();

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
		if (animParams.ContainsKey("bossDamageAnimData"))
		{
			_animData = animParams["bossDamageAnimData"] as AnimBossDamageData;
		}

		var particles = _particleEffect.GetComponentsInChildren<ParticleSystem>(true);

		for(int i=0; i<particles.Length; ++i)
		{
			var p = particles[i];
			if (p.tag.Equals("Colored"))
			{
				var curMain = p.main;
				// The bird color enum value is used as the index into GameConsts.BirdBlowupColor.
				curMain.startColor = GameConsts.BirdBlowupColor[(int)_animData.ColorBird];
			}
		}
		UpdateLayer();

		_skinSwitcher.SetSkin(_animData.ColorBird);
		// Mirrors the skeleton when the start lies to the right of the boss; for example, start x
		// 3 and boss x 1 give FlipX true.
		UpdateFlip(_animData.StartPoint, _animData.BossPoint.position);
	}

	public override Renderer GetRenderer()
	{
		return _effectRenderer;
	}


	#endregion

	private void UpdateFlip(Vector3 startPoint, Vector3 endPoint) 
	{
		_bird.Skeleton.FlipX = startPoint.x > endPoint.x;
	}

	#region AnimationFly

	private void StartAnimFly()
	{
		_anim.SetTrigger(ANIM_FLY);

		_koefDistFly = 0f;

		// Runs for TimeAnim seconds after _delayBeforeFly (0.33 by default). InQuint keeps the
		// bird slow at first and fast near the boss.
		DOTween.To
		(
			() => _koefDistFly,
			(x) => { _koefDistFly = x; },
			1f	, _animData.TimeAnim
		)
		.SetEase(Ease.InQuint)
		.SetDelay(_delayBeforeFly)
		.OnUpdate(UpdatePositionBird)
		.OnComplete(OnEndFly);
	}

	private void UpdatePositionBird()
	{
		// x follows the raw progress, while y follows _curveFly at that progress. At progress 0.5
		// with a curve value of 0.8, x is halfway and y is 80% of the way.
		var xPos = Mathf.Lerp(_animData.StartPoint.x, _animData.BossPoint.position.x, _koefDistFly);

		var curveKoef = _curveFly.Evaluate(_koefDistFly);

		var yPos = Mathf.Lerp(_animData.StartPoint.y, _animData.BossPoint.position.y, curveKoef);

		transform.position = new Vector3(xPos, yPos);
	}

	private void OnEndFly()
	{
		_anim.SetTrigger(ANIM_DAMAGE);
		_particleEffect.Play(true);
		_particleEffect.WaitStopParticle(OnEndDamage);

		// The callback fires at impact, not when the particles end; deactivation waits separately
		// for WaitStopParticle.
		if (_callback != null)
		{
			_callback();
		}
	}

	private void OnEndDamage()
	{
		gameObject.SetActive(false);
	}
	#endregion

	#region Layers
	private void UpdateLayer()
	{
		// The sorting layer comes from the board start point's X plus 10 plus the FX offset; X 4
		// with an offset of 0 gives 14.
		var curLayer = _animData.GameBoardStartPoint.X + 10 + GameplaySettings.Game.OffsetLayerFx;
		_bird.gameObject.SetLayer(GameplaySettings.Game.GetLayer(curLayer));
		GameplaySettings.Game.SetLayer(_layers, curLayer);
	}
	#endregion

	/// <summary>
	/// Waits until the end of the frame, then checks once per frame until the particle system
	/// reports stopped, then invokes the callback.
	/// </summary>
	private IEnumerator WaitingStopParticleSystem(Action callback)
	{
		yield return new WaitForEndOfFrame();
		while (true)
		{
			yield return _particleEffect.isPlaying;
			if (_particleEffect.isStopped)
			{
				if (callback != null)
					callback();
				yield break;
			}

		};
	}


}
