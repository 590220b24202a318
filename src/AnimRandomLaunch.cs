/*
 * Waits a random time between minDelay and maxDelay, then picks one animator from the list at
 * random. It fires that animator's "go" trigger only if the animator is active and enabled, and
 * repeats until the object is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimRandomLaunch : MonoBehaviour
{

    public float minDelay;
    public float maxDelay;

    public List<Animator> animators = new List<Animator>();

    private void Start()
    {
        StopAllCoroutines();
        StartCoroutine("RandomLaunch");
    }

    IEnumerator RandomLaunch()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
            // Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can be
            // picked.
            Animator animator = animators[Random.Range(0, animators.Count)];
            if (animator.isActiveAndEnabled)
            {
                animator.SetTrigger("go");
            }


        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
