/*
 * Scales the object uniformly once, on enable, from the screen's height-to-width ratio. At
 * limitAspect the scale is limitScale, and it rises linearly to 1 as the ratio moves
 * targetAspect's distance away.
 */
using UnityEngine;
using System;

public class CloudScale : MonoBehaviour
{
    private     float       targetAspect     = 1.3333334f;
    private     float       limitAspect      = 1.7777778f;
    [SerializeField] [Range(0.1f,1.0f)]private     float       limitScale       = 0.8f;
    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        float   very        = 1.0f - limitScale;
        float   curAspect   = Screen.height / (1.0f * Screen.width);
        // A ratio of 1.7777778 gives 0.8 and 1.3333334 gives 1.0. Because of Abs, 2.2222222 also
        // gives 1.0.
        float   s           = limitScale + very * Mathf.Abs(limitAspect - curAspect) / (limitAspect - targetAspect);

        transform.localScale    =   new Vector3(s,s,s);
    }
    //-----------------------------------------------------------------------------------------------------------------------
}
