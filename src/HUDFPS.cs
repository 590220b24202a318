/*
 * Shows the minimum, current and maximum frame rate from the FPSCounter singleton in coloured
 * labels. Visibility follows BuildDataSettings.showFPS and the debug ActiveFPS event. That event
 * is listened to from Awake to OnDestroy, so it still arrives while the object is inactive. While
 * enabled with showFPS set, the labels refresh on each counter update, and the clear button resets
 * the counter.
 */
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;

public class HUDFPS : MonoBehaviour
{
    [SerializeField] private GameObject _objFps;
    [SerializeField] private UILabel _minFps;
    [SerializeField] private UILabel _curFps;
    [SerializeField] private UILabel _maxFps;
    [SerializeField] private UIButton _btnClear;

    [Serializable]
    public class ParamColor
    {
        /// <summary>
        /// Lowest frame rate that gets this colour.
        /// </summary>
        public int  fromFps;
        public Color cl = Color.white;
    }

    /// <summary>
    /// Searched in order and the first threshold met wins, so entries belong in descending fromFps
    /// order.
    /// </summary>
    [SerializeField] private ParamColor[]   colors;

    //-----------------------------------------------------------------------------------------------------------------------
    void Awake()
    {
        BubbleBirds5.GlobalEvents.GEvents.AddListener<GE_Debug.ActiveFPS>(OnChangeActiveFPS);
        NGUITools.SetActive(gameObject, BuildDataSettings.Get.showFPS);
    }

    void OnDestroy()
    {
        BubbleBirds5.GlobalEvents.GEvents.RemoveListener<GE_Debug.ActiveFPS>(OnChangeActiveFPS);
    }

    void Start()
    {
        if (_btnClear != null)
        {
            _btnClear.onClick.Add(new EventDelegate(Reset));
        }
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {

        if (!BuildDataSettings.Get.showFPS)
        {
            return;
        }
        // Moved back to the local origin each time the display is enabled.
        _objFps.transform.localPosition = Vector3.zero;

        PermanentSingleton<FPSCounter>.Instance.onUpdateFPS += UpdateFPS;
    }

    //-----------------------------------------------------------------------------------------------------------------------
    void OnDisable()
    {

        if (!BuildDataSettings.Get.showFPS)
        {
            return;
        }
        PermanentSingleton<FPSCounter>.Instance.onUpdateFPS -= UpdateFPS;
    }

    private void OnChangeActiveFPS(GE_Debug.ActiveFPS data)
    {
        // The flag is written to the shared build settings before the active change, so it already
        // matches when OnEnable runs.
        BuildDataSettings.Get.showFPS = data.IsActive;
        NGUITools.SetActive(gameObject, data.IsActive);
    }

    //-----------------------------------------------------------------------------------------------------------------------
    private void UpdateFPS()
    {
        if (_minFps != null)
        {
            _minFps.text    = "Min: " + PermanentSingleton<FPSCounter>.Instance.MinFramesPerSec;
            _minFps.color   = GetColorForFps(PermanentSingleton<FPSCounter>.Instance.MinFramesPerSec);
        }

        if (_curFps != null)
        {
            _curFps.text    = "Cur: " + PermanentSingleton<FPSCounter>.Instance.FramesPerSec;
            _curFps.color   = GetColorForFps(PermanentSingleton<FPSCounter>.Instance.FramesPerSec);
        }

        if (_maxFps != null)
        {
            _maxFps.text    = "Max: " + PermanentSingleton<FPSCounter>.Instance.MaxFramesPerSec;
            _maxFps.color   = GetColorForFps(PermanentSingleton<FPSCounter>.Instance.MaxFramesPerSec);
        }
    }

    private Color GetColorForFps(int fps)
    {
        if (colors != null)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                ParamColor curP = colors[i];
                if (curP.fromFps <= fps)
                {
                    // With thresholds 50, 30 and 0, a rate of 40 skips 50 and takes the colour of
                    // 30.
                    return curP.cl;
                }
            }
        }
        // A missing array, or no threshold at or below the rate, gives white.
        return Color.white;
    }

    private void Reset()
    {
        PermanentSingleton<FPSCounter>.Instance.Reset();
    }
}
