// Stand-in for NGUI's UIInput: holds the typed value and its validation mode, firing onChange; shows no keyboard.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum Validation
	{
		None,
		Integer,
		Float,
	}

	public Validation validation = Validation.None;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";

	/// <summary>
	/// A different value runs onChange.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}
}
