/*
 * Declares one call that plays an animation effect at a position, with optional settings.
 */
using System.Collections;
using UnityEngine;

public interface IGameElementEffects
{
    void PlayEffect(AnimationType type, Vector3 position, System.Action callback = null, Hashtable animParams = null, Transform parentTransform = null, int? sortingLayer = null);
}
