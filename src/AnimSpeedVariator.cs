/*
 * Sets the Animator's playback speed once at startup to a random value within variance of normal
 * speed.
 */
using UnityEngine;

public class AnimSpeedVariator : MonoBehaviour {
	public float variance;

    void Start()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.speed = Random.Range(1f - variance, 1f + variance);
        }
    }
}
