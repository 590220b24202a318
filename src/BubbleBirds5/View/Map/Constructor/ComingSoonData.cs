/*
 * Serializable data for a coming-soon spot: the planet name, its sprites, and the positions of the
 * spot and its portal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Map.Constructor
{
	[Serializable]
	public class ComingSoonData
	{
		public string PlanetName;

		public List<SpriteData> SpritesData;

		public Vector3 Position;

		public Vector3 PortalPosition;
	}
}
