/*
 * Forwards clicks on its button, hooked up in Start, to the public ButtonClicked action, and does
 * nothing while no action is set.
 */
using System;
using UnityEngine;

public class RewardVideoButton : MonoBehaviour 
{
	[SerializeField]
	private UIButton _button;
	[SerializeField]
	private UILabel _label;

	public Action ButtonClicked;

	public void Start() 
	{
		_button.onClick.Add(new EventDelegate(ButtonOnClick));
	}
		
	private void ButtonOnClick() 
	{
		if (ButtonClicked != null) 
		{
			ButtonClicked();	
		}
	}
}
