// Stand-in for NGUI's UIDrawCall: the clipping modes and the render queue a widget's draw call holds.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None = 0,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	public int renderQueue = 3000;
}
