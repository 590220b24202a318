/*
 * Copies the inspector alpha slider onto a Spine skeleton's alpha, also in edit mode, and skips
 * changes smaller than 0.05.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

[RequireComponent(typeof(SkeletonAnimation))]
[ExecuteInEditMode]
public class SkeletonAlphaChanging : MonoBehaviour {
    
    private const float EPSILON = 0.05f;

    [SerializeField]
    private SkeletonAnimation _skeletonAnimation;
    private Skeleton _skeleton;
    
    [Range(0f,1f)]
    public float alpha = 1f;

    private float _previousAlpha = float.MinValue;

	private void Awake()
    {
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
        _skeleton = _skeletonAnimation.Skeleton;
    }

    private void OnEnable()
    {
        _skeletonAnimation = GetComponent<SkeletonAnimation>();
        _skeleton = _skeletonAnimation.Skeleton;
        // Applies the current alpha as soon as the component is enabled, without waiting for a
        // frame.
        Update();
    }

    private void Update()
    {
        // _previousAlpha starts at float.MinValue, so the first check always applies; a move from
        // 1 to 0.97 is ignored until the value is 0.05 away from the last applied one.
        if (Mathf.Abs(alpha - _previousAlpha) < EPSILON)
            return;

        _skeleton.A = alpha;
        _previousAlpha = alpha;
    }
}
