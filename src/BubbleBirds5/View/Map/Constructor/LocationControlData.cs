/*
 * Serializable layout data for a map location: its name, start level index and level count,
 * background collection and sprite, pay gate id, widget size, position and the data of its levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Constructor
{
	[Serializable]
	public class LocationControlData
	{
		public string Name;

		public int StartLevelIndex;

		public int CountLevels;

		public string BackCollectionName;

		public string BackSpriteName;

		public string PayGatesId;

		public int WidjetWidth;

		public int WidjetHeight;

		public Vector3 Position;

		public List<LevelControlData> LevelsData;
	}
}
