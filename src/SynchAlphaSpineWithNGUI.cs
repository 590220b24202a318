/*
 * Keeps a Spine skeleton's alpha equal to an NGUI panel's or widget's alpha. The component
 * registers with UpdateController while enabled and copies the alpha in LateUpdate.
 */
using BubbleBirds5.Utility.Update;
using Spine.Unity;
using UnityEngine;

public class SynchAlphaSpineWithNGUI : MonoBehaviour, IUpdateListner
{
    [SerializeField]
    private UIPanel _panel;

    [SerializeField]
    private UIWidget _widget;

    [SerializeField]
    private SkeletonAnimation _anim;
    [SerializeField]
    private SkeletonAnimator _anim2;

    /// <summary>
    /// The panel takes priority over the widget. With neither assigned, the source alpha is 1.
    /// </summary>
    private float SourceAlpha
    {
        get
        {
            if (_panel != null)
            {
                return _panel.alpha;
            }

            if (_widget != null)
            {
                return _widget.alpha;
            }

            return 1;
        }
    }

    private Spine.Skeleton Target
    {
        get
        {
            if (_anim != null )
            {
                return _anim.Skeleton;
            }

            if (_anim2 != null )
            {
                return _anim2.Skeleton;
            }

            return null;
        }
    }

    private float _prevAlpha = -1;

    /// <summary>
    /// Unity editor callback that fills in the skeleton from this object and the panel from the
    /// nearest parent.
    /// </summary>
    private void Reset()
    {
        _anim = GetComponent<SkeletonAnimation>();
        _panel = transform.GetComponentInParent<UIPanel>();
    }
    
    void OnEnable()
    {
        CalveVel.Helpers.Singleton.PermanentSingleton<UpdateController>.Instance.AddListner(this);
    }

    
    void OnDisable()
    {
        // Removal is skipped when Exist reports no controller, so Instance is not called in that
        // case.
        if (CalveVel.Helpers.Singleton.PermanentSingleton<UpdateController>.Exist)
        {
            CalveVel.Helpers.Singleton.PermanentSingleton<UpdateController>.Instance.RemoveListner(this);
        }
    }
    
    public void OnUpdate()
    {
        
    }

    public void OnLateUpdate()
    {
        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        if (Target != null)
        {
            // Example: a panel alpha of 0.5 with a skeleton alpha of 1 sets A to 0.5. On the next
            // frame the values match and nothing is written.
            if (!SourceAlpha.Equals(Target.A))
            {
                Target.A = SourceAlpha;
            }
        }
    }
}
