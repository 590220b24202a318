/*
 * Tags one quest icon with a quest id and shows or hides its game object through IsActive.
 */
using UnityEngine;

namespace BubbleBirds5.Quest.View
{
	public class ItemIconQuest : MonoBehaviour
	{
		public string idQuest = string.Empty;

		public bool IsActive
		{
			get { return gameObject.activeSelf; }
			set { NGUITools.SetActive(gameObject, value); } 
		}

	}
}
