/*
 * Fits a UIPanel's clip region to tall screens. When the height-to-width ratio (from the UIRoot,
 * or else the screen) exceeds fixAspectRatio, ApplyOffset limits a plain panel to a region twice
 * as tall as wide and shrinks a scroll view's clip height in proportion. Otherwise ResetOffset
 * restores the first clipping mode or a full-screen scroll view's height. Awake and Reset capture
 * the starting state with Init before FixClipRegion runs, and OnEnable runs it again. OffsetTop
 * and OffsetBottom report the excess height per edge.
 */
using BubbleBirds5.GlobalEvents;
using UnityEngine;


[RequireComponent(typeof(UIPanel))]
[ExecuteInEditMode]
public class FixedUIRect : MonoBehaviour
{
    private UIPanel    panel;
    [SerializeField]
    private float      _aspectRatio;
    /// <summary>
    /// Clipping mode captured once by Init and restored by ResetOffset.
    /// </summary>
    [SerializeField]
    private UIDrawCall.Clipping    initStatePanel;
    [SerializeField]
    private bool       fullScreenScroll;
    /// <summary>
    /// Ratio at the last fit, serialized so the edit-mode unchanged check survives reloads.
    /// </summary>
    [SerializeField][HideInInspector]
    private float      oldAspectRatio;
    /// <summary>
    /// Set once the starting clipping has been captured, so later Init calls keep the first value.
    /// </summary>
    [SerializeField][HideInInspector]
    private bool       isSaveStatePanel;


    
    private     bool        isScroll;
    private bool isSubcribe;
    /// <summary>
    /// Clip height that scroll views scale from; -1 means it has not been captured yet.
    /// </summary>
    private     float       oldClipHeight    = -1;
    /// <summary>
    /// Height-to-width ratio above which the panel is refitted and the offsets become non-zero.
    /// </summary>
    private float       fixAspectRatio      = 2.0f;

    //-----------------------------------------------------------------------------------------------------------------------
    public float OffsetBottom
    {
        get
        {
            if (IsNeedChangeOffset)
            {
                // Half the excess height goes to each edge. activeHeight 2200 and manualWidth 1000
                // give ratio 2.2 and OffsetKoef 0.2 / 2.2 ≈ 0.0909, so 2200 × 0.0909 × 0.5 = 100
                // units, which is (2200 − 1000 × 2) / 2.
                return    panel.root.activeHeight * OffsetKoef * 0.5f;
            }
            return 0.0f;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    public float OffsetTop
    {
        get
        {
            if (IsNeedChangeOffset)
            {
                return panel.root.activeHeight * OffsetKoef * 0.5f;
            }
            return 0.0f;
        }
    }


    //-----------------------------------------------------------------------------------------------------------------------
    private bool IsNeedChangeOffset
    {
        get
        {
            return CurAspectRatio > fixAspectRatio;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private float CurAspectRatio
    {
        get
        {
            if (panel != null && panel.root != null)
            {
                // Each read also writes _aspectRatio, so the serialized value only records the
                // last ratio and is never used as input.
                _aspectRatio = panel.root.activeHeight / (1.0f * panel.root.manualWidth);
                return _aspectRatio;
            }
            _aspectRatio = Screen.height / (1.0f * Screen.width);
            return _aspectRatio;
        }
    }


    //-----------------------------------------------------------------------------------------------------------------------
    private bool CanUpdateScroll
    {
        get
        {
            // Scroll clip regions are resized only in play mode.
            return Application.isPlaying;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private float SizeCorrectKoef
    {
        get
        {
            if (IsNeedChangeOffset)
            {
                // This equals fixAspectRatio divided by the ratio, the share of the height kept,
                // e.g. about 0.909 at 2.2.
                return 1.0f - (CurAspectRatio - fixAspectRatio) / CurAspectRatio;
            }
            return 1.0f;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private float OffsetKoef
    {
        get
        {
            if (IsNeedChangeOffset)
            {
                return (CurAspectRatio - fixAspectRatio) / CurAspectRatio;
            }
            return 0.0f;
        }
    }


    //-----------------------------------------------------------------------------------------------------------------------
    void Reset()
    {
        Init();
        FixClipRegion();
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        // If a loading screen is showing, the panel subscribes so it is refitted once the loading
        // visibility changes.
        if (Application.isPlaying && CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.LoadingController>.Instance.Showed)
        {
            isSubcribe = true;
			GEvents.AddListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
        }

        FixClipRegion();
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void OnDisable()
    {
        if (Application.isPlaying)
        {
            UnsubcribeFromLoading();
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void Awake()
    {
        Init();
        FixClipRegion();
    }

    void OnDestroy()
    {
        UnsubcribeFromLoading();
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private void Init()
    {
        panel   = GetComponent<UIPanel>();
        if (!isSaveStatePanel)
        {
            isSaveStatePanel     = true;
            initStatePanel       = panel.clipping;
        }
        // A UIScrollView on the same object selects the scroll branch of ApplyOffset and
        // ResetOffset.
        isScroll = GetComponent<UIScrollView>() != null;
        if (!fullScreenScroll)
        {
            // The clip height is captured only while the -1 marker is still in place.
            bool found  = oldClipHeight < 0.0f;
            if (found)
            {
                oldClipHeight   = panel.baseClipRegion.w;
            }
        }
        else
        {
            // A full-screen scroll view scales from the root's active height, so panel.root must
            // exist here.
            oldClipHeight   = panel.root.activeHeight;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    [ContextMenu("Update clip region")]
    public void FixClipRegion()
    {
        if (Application.isPlaying)
        {
            // In play mode clearing the last ratio forces a refit on every call. In edit mode the
            // call returns early while the ratio is unchanged.
            oldAspectRatio  = 0.0f;
        }
        if (CurAspectRatio.Equals(oldAspectRatio))
        {
            return;
        }

        if (panel == null)
        {
            panel   = GetComponent<UIPanel>();
        }

        UIRoot root = panel.root;
        if (panel != null && root != null)
        {
            if (IsNeedChangeOffset)
            {
                ApplyOffset();
            }
            else
            {
                ResetOffset();
            }

            // Stored so the edit-mode check can skip the next call if nothing changed.
            oldAspectRatio  = CurAspectRatio;
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private void ApplyOffset()
    {
        
        if (isScroll)
        {
            if (CanUpdateScroll)
            {

                // For example, oldClipHeight 1500 at ratio 2.2 becomes 1500 × 0.909, about 1364,
                // centred on the panel.
                panel.baseClipRegion    = new Vector4(0.0f, 0.0f, panel.baseClipRegion.z, oldClipHeight * SizeCorrectKoef);
            }
        }
        else
        {
            if (panel.clipping != UIDrawCall.Clipping.SoftClip)
            {
                // A soft clip is kept. Any other mode becomes ConstrainButDontClip, so the region
                // bounds content without clipping it.
                panel.clipping  = UIDrawCall.Clipping.ConstrainButDontClip;
            }
            // Region centred on the panel, manualWidth wide and twice as tall, e.g. 1000 by 2000.
            panel.baseClipRegion    = new Vector4(0.0f, 0.0f, panel.root.manualWidth, panel.root.manualWidth * fixAspectRatio);
        }
        
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private void ResetOffset()
    {
        
        if (isScroll)
        {
            // Only a full-screen scroll view has its height restored; other scroll views keep
            // their current clip.
            if (fullScreenScroll)
            {
                panel.baseClipRegion    = new Vector4(0.0f, 0.0f, panel.baseClipRegion.z, oldClipHeight);
            }
        }
        else
        {
            // Only the clipping mode is restored; the region set by ApplyOffset stays.
            panel.clipping              = initStatePanel;
        }
        
    }
    //-----------------------------------------------------------------------------------------------------------------------
    private void OnLoadingChangeShow(GE_Common.ChangeShowLoading data)
    {
        FixClipRegion();
        // The listener is removed after the first event, so it fires once.
        UnsubcribeFromLoading();
    }
    //-----------------------------------------------------------------------------------------------------------------------
    private void UnsubcribeFromLoading()
    {
        // The flag stops RemoveListener from running without a matching AddListener, so repeated
        // calls from OnDisable and OnDestroy do nothing.
        if (isSubcribe)
        {
            isSubcribe  = false;
			GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
        }
    }
}
