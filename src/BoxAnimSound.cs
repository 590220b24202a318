/*
 * Plays the lottery box jump effect through the shared audio manager when the animation triggers
 * its first sound event.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;

public class BoxAnimSound : AnimSoundManager {

    public override void PlaySoundFX1()
    {
        Debug.LogError("PlaySoundFX1");
       PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.LotteryBoxJump);
    }

}
