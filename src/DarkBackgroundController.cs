/*
 * Fades a full-screen texture toward a dark alpha or to transparent whenever the game event
 * reports the dark background state.
 */
using System;
using BubbleBirds5.Game;
using DG.Tweening;
using UnityEngine;

public class DarkBackgroundController : MonoBehaviour
{
    [SerializeField] private UITexture cachAnim;
    [Range(0.1f, 10.0f)]
    [SerializeField]
    private float speed = 0.3f;
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float alphaDark = 0.46f;

    private void Awake()
    {
        GameEventManager.onActiveDarkBackground += SetStateActiveBack;
    }

    private void OnDestroy()
    {
        GameEventManager.onActiveDarkBackground -= SetStateActiveBack;
    }

    private void SetStateActiveBack(bool val)
    {
        if (cachAnim)
        {
            float alphaFin = 0f;
            if (val)
            {
                alphaFin = 0.46f;
            }
            // Kills any running fade on the texture, so rapid toggles do not fight over its
            // colour.
            DOTween.Kill(cachAnim);
            // The duration scales with the distance to go: fading from 0 to 0.46 at speed 0.3
            // takes about 1.53 seconds.
            float sec = Mathf.Abs(cachAnim.color.a - alphaFin) / speed;
            // SetTarget ties the tween to the texture, which lets the Kill above find it.
            DOTween.To(() => cachAnim.color, x => cachAnim.color = x, new Color(0f, 0f, 0f, alphaFin),
                sec).SetTarget(cachAnim);
        }
    }
}
