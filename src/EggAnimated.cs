/*
 * Sets every sprite in the array to the same fill amount on enable and in each LateUpdate, in edit
 * mode too.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class EggAnimated : MonoBehaviour
{
    [SerializeField]
    private UISprite[]  sprites;

    [Range(0.0f,1.0f)]
    public float        fill   = 1.0f;
    //-----------------------------------------------------------------------------------------------------------------------
    void OnEnable()
    {
        LateUpdate();
    }
    //-----------------------------------------------------------------------------------------------------------------------
    void LateUpdate()
    {
        // sprites must be assigned; an empty array changes nothing.
        for (int i = 0; i < sprites.Length; i++) 
        {
                sprites[i].fillAmount = fill;
        }       
    }
}
