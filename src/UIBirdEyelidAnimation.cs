/*
 * Makes a bird blink by tweening fillAmount on its eyelid sprites. After a random delay, fill
 * rises from startFill to 1 and falls back, each step taking speedBlink seconds, and the end of
 * each blink schedules the next one. Blinking starts on enable and when the application becomes
 * active, and stops on disable or deactivation; isStartBlink keeps StartBlink from starting a
 * second chain.
 */
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using DG.Tweening;
using UnityEngine;

public class UIBirdEyelidAnimation : MonoBehaviour
{
    [SerializeField]
    private UISprite[] sprAnim;

    private bool isStartBlink;

    private Sequence mySequence;

    [Range(0f, 1f)]
    public float fill = 1f;

    [SerializeField]
    private float timerMin = 2f;

    [SerializeField]
    private float timerRandom = 3f;

    [SerializeField]
    private float startFill = 0.2f;

    [SerializeField]
    private float speedBlink = 0.2f;

    private void OnEnable()
    {
        StartBlink();
        GEvents.AddListener<ChangeActiveApplication>(OnChangeActiveApplication);
    }

    private void OnDisable()
    {
        StopBlink();
        GEvents.RemoveListener<ChangeActiveApplication>(OnChangeActiveApplication);
    }

    private void StartTimerNextBlink()
    {
        // With the defaults the delay falls between 2 and 5 seconds.
        float delay = Random.Range(timerMin, timerMin + timerRandom);
        DoBlink(delay);
    }

    private void StartBlink()
    {
        if (!isStartBlink)
        {
            isStartBlink = true;
            // Resets fill to the open-eye value so a restart never begins mid-blink.
            fill = startFill;
            UpdateSprites();
            StartTimerNextBlink();
        }
    }

    private void StopBlink()
    {
        isStartBlink = false;
        if (mySequence != null)
        {
            // Kill does not fire OnComplete by default, so the blink chain ends here instead of
            // rescheduling itself.
            mySequence.Kill();
        }
    }

    private void DoBlink(float delay)
    {
        // Replaces the reference with a fresh sequence; only the latest one can be killed by
        // StopBlink.
        mySequence = DOTween.Sequence();
        mySequence.Append(DOTween.To(() => fill, delegate(float x)
        {
            fill = x;
        }, 1f, speedBlink).SetDelay(delay).OnUpdate(delegate
        {
            UpdateSprites();
        }));
        mySequence.Append(DOTween.To(() => fill, delegate(float x)
        {
            fill = x;
        }, startFill, speedBlink).OnUpdate(delegate
        {
            UpdateSprites();
        }).OnComplete(delegate
        {
            // Chains the next blink, with a new random delay, only after the eye has reopened.
            StartTimerNextBlink();
        }));
        mySequence.Play();
    }

    private void UpdateSprites()
    {
        if (sprAnim != null)
        {
            for (int i = 0; i < sprAnim.Length; i++)
            {
                if (sprAnim[i] != null)
                {
                    sprAnim[i].fillAmount = fill;
                }
            }
        }
    }

    private void OnChangeActiveApplication(ChangeActiveApplication data)
    {
        if (data.isActive)
        {
            StartBlink();
        }
        else
        {
            StopBlink();
        }
    }
}
