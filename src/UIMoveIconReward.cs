/*
 * Flies a reward icon from one world position to another, shrinking it to half size. X moves in
 * two eased halves that swing past the target and then return; Y moves linearly over the plain
 * time. When the X path ends, a sound and the particle play and the sprite is hidden.
 */
using System;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class UIMoveIconReward : MonoBehaviour
{
    [SerializeField]
    private Transform cachTransform;

    [SerializeField]
    private ParticleSystem particle;

    [SerializeField]
    private UISprite sprIcon;

    public void Move(Vector3 startPosition, Vector3 endPosition, float time, float delay = 0f, Action endMove = null)
    {
        if (sprIcon != null)
        {
            sprIcon.enabled = true;
            sprIcon.MarkAsChanged();
        }
        base.gameObject.SetActive(true);
        cachTransform.position = startPosition;
        cachTransform.localScale = Vector3.one;
        // Adds 0–0.06 s of jitter only to the X path; for example, time 1 may give num 1.04 and
        // halves of 0.52 each.
        float num = UnityEngine.Random.Range(0f, 0.06f) + time;
        float d = num / 2f;
        // The first half overshoots to endX plus half the horizontal distance; for example, x 0 to
        // 4 goes to 6, then the second half returns to 4.
        base.transform.DOMoveX(Mathf.Abs(endPosition.x - base.transform.position.x) * 0.5f + endPosition.x, d).SetDelay(delay).SetEase(Ease.OutQuad);
        base.transform.DOMoveX(endPosition.x, num - d).SetDelay(delay + d).SetEase(Ease.InQuad)
            .OnComplete(OnEndMove);
        // Y and scale use the unjittered time, so they can finish slightly before the X path
        // triggers OnEndMove.
        base.transform.DOMoveY(endPosition.y, time).SetDelay(delay).SetEase(Ease.Linear);
        cachTransform.DOScale(0.5f, time).SetDelay(delay);
    }

    private void OnEndMove()
    {
        PermanentSingleton<BubbleBirds5.Controller.AudioManager>.Instance.PlayEffect(BubbleBirds5.Controller.AudioManager.ClipType.RewardGetItemCoin);
        if (particle != null)
        {
            particle.Play();
        }
        if (sprIcon != null)
        {
            sprIcon.enabled = false;
            sprIcon.MarkAsChanged();
        }
    }

    [ContextMenu("CachSprite")]
    private void CachSprite()
    {
        sprIcon = GetComponent<UISprite>();
    }
}
