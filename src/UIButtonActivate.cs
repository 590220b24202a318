using UnityEngine;

/// <summary>
/// This script sets the active state of a target object when the button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Activate")]
public class UIButtonActivate : MonoBehaviour
{
	/// <summary>
	/// Game object that will be activated.
	/// </summary>

	public GameObject target;

	/// <summary>
	/// State that will be applied to the target on click.
	/// </summary>

	public bool state = true;

	/// <summary>
	/// Called by NGUI on click. Nothing happens when target is unset. The same state is applied on
	/// every click, so this does not toggle.
	/// </summary>
	void OnClick ()
	{
		if (target != null) NGUITools.SetActive(target, state);
	}
}
