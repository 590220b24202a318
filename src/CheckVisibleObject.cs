/*
 * Tracks whether a serialized Renderer is visible by polling it from a coroutine every four frames
 * while the component is enabled. It raises OnChangeVisible only when the state changes. The
 * cached state is a nullable bool where null means not yet read, so the first read after enabling
 * always fires the event. Each change also enables or disables a SkeletonAnimation found on the
 * renderer's GameObject, so the animation runs only while the renderer is seen. Disabling forces
 * the state to false before stopping the poll.
 */
using System;
using System.Collections;
using UnityEngine;


public class CheckVisibleObject : MonoBehaviour
{
    public event Action<bool> OnChangeVisible;

    [SerializeField]
    private Renderer _rendObject;

    /// <summary>
    /// Null until the first read after OnEnable, and SetStateVisible treats null as a change.
    /// </summary>
    private bool? _isVisible;
    private Coroutine _crtCheck;

    public bool IsVisible
    {
        get
        {
            // Reading before the coroutine's first tick pulls the renderer state immediately, so
            // Value is always set when it is returned.
            if (_isVisible == null)
            {
                UpdateStateVisible();
            }

            return _isVisible.Value;
        }
    }

    #region Spine
    private Spine.Unity.SkeletonAnimation _spineAnim;
    private Spine.Unity.SkeletonAnimation SpineAnim
    {
        get
        {
            if (_spineAnim == null)
            {
                _spineAnim = _rendObject.GetComponent<Spine.Unity.SkeletonAnimation>();
            }

            return _spineAnim;
        }
    }

    [SerializeField]
    private bool _isChangeActiveSpineAnim = true;

    private bool ActiveSpineAnim
    {
        get
        {
            return SpineAnim != null && SpineAnim.enabled;
        }
        set
        {
            if (SpineAnim != null)
            {
                SpineAnim.enabled = value;
            }
        }
    }
    #endregion

    private void OnEnable()
    {
        _isVisible = null;

        if (_crtCheck != null)
        {
            StopCoroutine(_crtCheck);
        }

        _crtCheck = StartCoroutine(CheckVisible());
    }

    private void OnDisable()
    {
        SetStateVisible(false);

        StopCoroutine(_crtCheck);
    }

    private IEnumerator CheckVisible()
    {
        while (true)
        {
            UpdateStateVisible();

            for(int i = 0; i < 4; ++i)
            {
                yield return null;
            }
        }
    }

    private void UpdateStateVisible()
    {
        SetStateVisible(_rendObject.isVisible);
    }

    private void SetStateVisible(bool val)
    {
        bool shouldCall = false;

        if (_isVisible == null)
        {
            shouldCall = true;
        }
        else if (_isVisible.Value != val)
        {
            shouldCall = true;
        }

        if (shouldCall)
        {
            _isVisible = val;
            ActiveSpineAnim = val;

            if (OnChangeVisible != null)
            {
                OnChangeVisible(_isVisible.Value);
            }
        }
    }
}
