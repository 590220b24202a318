/*
 * Serializable data for one level marker on the map: its id, level number and position.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Map.Constructor
{
	[Serializable]
	public class LevelControlData
	{
		public string Id;

		public int LevelNumber;

		public Vector3 Position;
	}
}
