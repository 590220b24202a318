/*
 * Plays one sound effect per method through the persistent AudioManager singleton; each method is
 * private and takes no arguments, and nothing in this class calls any of them.
 */
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class AnimationAudioManager : MonoBehaviour
{
  
    private void PlayBoyHappy()
    {
        PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BoyHappy);
    }
    
    private void PlayBoySad()
    {
        PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BoySad);
    }
    
    private void PlayBoyCamera()
    {
        
    }
    
    private void PlayDogBark()
    {
        PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.DogBreathe);
    }
}
