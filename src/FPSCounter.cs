/*
 * Samples the frame rate every frequency seconds in a coroutine, which starts only when the build
 * settings enable FPS display. It keeps the current, lowest and highest values seen, and notifies
 * onUpdateFPS listeners after each sample.
 */
using System;
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;


public class FPSCounter : PermanentSingleton<FPSCounter>
{
    public event Action onUpdateFPS;

    public float frequency = 0.5f;

    public int FramesPerSec { get; protected set; }
    public int MinFramesPerSec { get; protected set; }
    public int MaxFramesPerSec { get; protected set; }

    private void Start()
    {
        if (BuildDataSettings.Get.showFPS)
        {
            Reset();
            StartCoroutine(FPS());
        }
    }

    private IEnumerator FPS()
    {
        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;

            yield return new WaitForSeconds(frequency);

            // Elapsed time is measured in real time, so 30 frames over 0.5 s gives 60.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);

            // A value of -1 marks an unset bound after Reset, so the first sample fills both the
            // minimum and the maximum.
            if (MinFramesPerSec < 0 || MinFramesPerSec > FramesPerSec)
            {
                MinFramesPerSec = FramesPerSec;
            }

            if (MaxFramesPerSec < 0 || MaxFramesPerSec < FramesPerSec)
            {
                MaxFramesPerSec = FramesPerSec;
            }

            UpdateFPS();
        }
    }

    public void UpdateFPS()
    {
        if (onUpdateFPS != null)
        {
            onUpdateFPS();
        }
    }

    public void Reset()
    {
        // Also called from Start before sampling begins.
        MinFramesPerSec = -1;
        FramesPerSec = -1;
        MaxFramesPerSec = -1;
    }
}
