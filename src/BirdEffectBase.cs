/*
 * Defines what every bird effect component must provide: starting with a completion callback,
 * reporting whether it is playing, taking Hashtable parameters, exposing its renderer,
 * initializing, and cloning itself.
 */
using System;
using System.Collections;
using UnityEngine;
using BubbleBirds5.Game;

public abstract class BirdEffectBase : MonoBehaviour, iBirdEffect
{
	public virtual int Layer { get; set; }

	public abstract void Play(Action callback);

	public abstract bool IsPlaying();

	public abstract GameObject GetGameObject();

	public abstract void ApplyParams(Hashtable animParams);

	public abstract Renderer GetRenderer();

	public abstract void OnInit();

	public abstract BirdEffectBase Clone();
}
