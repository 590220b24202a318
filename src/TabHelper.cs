/*
 * At Start, places this object at StatPosition if Tab is active and at EndPosition otherwise, in
 * local space.
 */
using UnityEngine;

public class TabHelper : MonoBehaviour 
{
    public Vector3 StatPosition;
    public Vector3 EndPosition;
    public GameObject Tab;

	// Use this for initialization
	public void Start () 
    {
        if (Tab.activeSelf)
            transform.localPosition = StatPosition;
        else
            transform.localPosition = EndPosition;
	}
	
}
