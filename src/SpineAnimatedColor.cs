/*
 * Tints a Spine skeleton with ClSpine on enable and every LateUpdate, in edit mode too. It uses
 * the SkeletonAnimator when the object has one, and otherwise the SkeletonAnimation.
 */
using UnityEngine;
using Spine.Unity;

[ExecuteInEditMode]
public class SpineAnimatedColor : MonoBehaviour
{
    private SkeletonAnimator _animSpine;
    private SkeletonAnimation _animSpine2;
    public Color ClSpine         = Color.white;

    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        // Components are looked up only on enable, so one added later is not seen until the next
        // enable.
        _animSpine = GetComponent<SkeletonAnimator>();
        _animSpine2 = GetComponent<SkeletonAnimation>();
        LateUpdate();
    }
    //-----------------------------------------------------------------------------------------------------------------------
    void LateUpdate()
    {
        // SkeletonAnimator takes precedence when both components are present.
        if (_animSpine != null)
        {
            _animSpine.Skeleton.SetColor(ClSpine);
        }
        else
        {
            if (_animSpine2 != null )
            {
                _animSpine2.Skeleton.SetColor(ClSpine);
            }
        }
    }
    //-----------------------------------------------------------------------------------------------------------------------
}
