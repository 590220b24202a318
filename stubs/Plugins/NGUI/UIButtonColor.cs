// Stand-in for NGUI's UIButtonColor: holds the pressed colour and the current state; tints nothing.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);

	protected State mState = State.Normal;

	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}
}
