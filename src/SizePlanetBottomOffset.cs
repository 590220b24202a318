/*
 * Holds an offset, 250 by default, for other code to read.
 */
using UnityEngine;

public class SizePlanetBottomOffset : MonoBehaviour
{
	public int offset = 250;
}
