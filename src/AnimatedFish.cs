/*
 * Splits one fill value between two NGUI sprites on enable and every LateUpdate, in edit mode too.
 * The top sprite shows the fill and the bottom sprite shows the rest, and revert sets their invert
 * flags opposite to each other.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class AnimatedFish : MonoBehaviour
{
    public bool     revert;
    [SerializeField]
    private UISprite    topSprite;
    [SerializeField]
    private UISprite    bottomSprite;

    [Range(0.0f,1.0f)]
    public float        fill   = 1.0f;
    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        // Applies the fill at once so the sprites are right before the first LateUpdate.
        LateUpdate();
    }
    //-----------------------------------------------------------------------------------------------------------------------
    void LateUpdate()
    {
        topSprite.invert    = !revert;
        bottomSprite.invert = revert;
        topSprite.fillAmount    = fill;
        // The two amounts always sum to 1, e.g. fill 0.3 gives top 0.3 and bottom 0.7.
        bottomSprite.fillAmount = 1.0f - fill;
    }
}
