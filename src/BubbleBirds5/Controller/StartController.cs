/*
 * On Awake, deletes every PlayerPrefs key; OnGUI draws two buttons stacked in the top-left corner
 * of the screen.
 */
using BubbleBirds5.View;
using UnityEngine;

namespace BubbleBirds5.Controller
{
	public class StartController : MonoBehaviour
	{
		void Awake()
		{
			PlayerPrefs.DeleteAll();
		}

		void OnGUI()
		{
			if (GUI.Button(new Rect(0, 0, 100, 50), "Load PayGates"))
			{

			}

			if (GUI.Button(new Rect(0, 55, 100, 50), "Save PayGates"))
			{
			}
		}

		void SaveCallback(bool b)
		{

		}
	}
}
